/*
 * Runs a two-player online match over WebSocketManager, from finding a rival to swapping final
 * scores. StartMatching reads the player's rate and subscribes handlers to socket events. When the
 * room holds two members at seq 0, the owner publishes an initial game status. At seq 1 or 2, each
 * side records its player, its rival and the rival's ball ids, raises onMatchingFinished and
 * subscribes the result handler. StartSyncResult then swaps scores through further status updates
 * while a coroutine polls. Any socket error goes to SuspendByWebSocketError, which fades to mode
 * select and ends with Reset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MatchingController : Singleton<MatchingController>
{
	/// <summary>
	/// Only values 0 to 3 are named here; HandleUpdateGameStatusForSyncResult also compares seq
	/// against the raw values 4 and 5.
	/// </summary>
	public enum GAMESTATUS_SEQ
	{
		BEGIN = 0,
		HOST_REAEY,
		CHILD_READY,
		RESULT_SYNC,
	}

	public delegate void OnMatchingFinished( GameStatusModel status , PlayerModel player , PlayerModel rival );

	public delegate void OnResultSyncFinished( int playerResultScore, int rivalResultScore );

	public delegate void OnSuspendedByError();

	public delegate void OnGameMessageRecieved( GameMessageModel message );

	/// <summary>
	/// These are public delegate fields, so callers assign them directly. Reset sets each back to
	/// null.
	/// </summary>
	public OnMatchingFinished onMatchingFinished;
	
	public OnSuspendedByError onSuspendedByError;

	public OnGameMessageRecieved onGameMessageRecieved;

	public OnResultSyncFinished onResultSyncFinished;
	
	private PlayerModel m_Player;
	public PlayerModel Player { get { return m_Player; } }

	private PlayerModel m_Rival;
	public PlayerModel Rival { get { return m_Rival; } }
	
	/// <summary>
	/// Copied from the incoming status before this device's own ball ids are written over it.
	/// </summary>
	private int[] m_RivalInitialBallIds;
	public int[] RivalInitialBallIds { get { return m_RivalInitialBallIds; } }
	
	private int[] m_InitialBallIds;
	public int[] InitialBallIds { get { return m_InitialBallIds; } }

	public int m_RivalResultScore;
	public int m_PlayerResultScore;
	/// <summary>
	/// Counts down in seconds inside IE_UpdateSyncResult and is refilled to m_PollingTimeMax on
	/// every sync status update.
	/// </summary>
	public float m_PollingTimer;
	public float m_PollingTimeMax = 2.0f;
	/// <summary>
	/// Not cleared between polls, only by Reset. With the defaults, 11 requests are sent (counts 0
	/// to 10); at the next expiry the count is 11, which is above 10, so the rival is treated as
	/// disconnected.
	/// </summary>
	public int m_PollingCount;
	public int m_PollingCountMax = 10;
	/// <summary>
	/// Set by any member-disconnect event; while it is set, the sync coroutine stops and falls back
	/// to m_RivalLastScore.
	/// </summary>
	public bool m_IsRivalDisconnected;
	public int PlayerResultConsecutive, RivalResultConsecutive;

	// リザルト表示用
	public int PlayerRate, RivalRate;
	public string PlayerName, RivalName;
	public int PlayerResultRate, RivalResultRate;
	public int PlayerResultWin, RivalResultWin;
	public int PlayerResultBurst, RivalResultBurst;

	/// <summary>
	/// Gates every send in HandleUpdateGameStatusForSyncResult, so status updates arriving outside
	/// a result sync are ignored.
	/// </summary>
	private bool m_IsSyncing = false;
	/// <summary>
	/// The rival's last in-game score, used as the result only when the rival disconnects during
	/// sync.
	/// </summary>
	private int m_RivalLastScore;

	/// <summary>
	/// The integer part of the rate string, sent both to WebSocketProtocol and in this player's
	/// model.
	/// </summary>
	private int m_Rate;
	private int m_Score;

	protected override void Init()
	{

	}

	public void Reset()
	{
		// Finalizes the socket first, then drops the callbacks and all match and sync state.
		WebSocketManager.I.Finalize();
		
		onMatchingFinished = null;
		onSuspendedByError = null;
		onGameMessageRecieved = null;
		onResultSyncFinished = null;
		PlayerResultConsecutive = 0;
		RivalResultConsecutive = 0;
		
		m_Player = null;
		m_Rival = null;
		m_Rate = 0;
		m_Score = 0;
		m_InitialBallIds = null;
		m_PlayerResultScore = 0;
		m_RivalResultScore = 0;
		m_RivalLastScore = 0;
		m_IsRivalDisconnected = false;
		// Starting full makes the first poll wait one whole interval.
		m_PollingTimer = m_PollingTimeMax;
		m_PollingCount = 0;
		m_IsSyncing = false;
		// Stopped by name because StartSyncResult starts it by name; the string form is needed for
		// the stop to match.
		StopCoroutine( "IE_UpdateSyncResult" );
	}

	/// <summary>
	/// Must run before any handler here can fire. The ball ids are kept for the owner's initial
	/// status and for the seq 1 reply.
	/// </summary>
	public void StartMatching( int[] initialBallIds )
	{
		WebSocketManager webSocket = WebSocketManager.I;
		webSocket.Initialize();

		// レート取得
		string rateText = App.GetRateString();
		int indexDot = rateText.IndexOf(".");
		// Cuts everything from the first dot on, for example "1523.7" becomes "1523" and parses to
		// 1523.
		rateText = rateText.Remove(indexDot, rateText.Length - indexDot);
		m_Rate = int.Parse(rateText);
		m_Score = App.GetRate();
		
		m_InitialBallIds = initialBallIds;
		
		WebSocketProtocol.SetUserRate(m_Rate);
		
		webSocket.onRoomStatusChanged += HandleRoomStatusChanged;
		webSocket.onRoomOtherMemberDisconnected += HandleRoomOtherMemberDisconnected;
		webSocket.onUpdateTimeout += HandleUpdateTimeout;
		webSocket.onDisconnected += HandleDisconnected;
		webSocket.onDetectOldApplication += HandleDetectOldApplication;
		webSocket.onUnknownErrorOccured += HandleUnknownErrorOccured;
		webSocket.onChangedGameStatus += HandleChangedGameStatus;
		webSocket.onMessageReceived += HandleMessageReceived;
	}
	
	private void HandleMessageReceived( bool isSelf, MemberModel member, GameMessageModel gameMessage )
	{
		if ( isSelf == false && onGameMessageRecieved != null ) onGameMessageRecieved( gameMessage );
	}
	
	
	private void HandleRoomStatusChanged( List< MemberModel > members )
	{
		WebSocketManager webSocket = WebSocketManager.I;
		if ( webSocket.GameStatus == null )
		{
			SuspendByWebSocketError( App.UI.GetCommonMessage( Message.Common_msg.ERROR_FATOL ) );
			return;
		}
		
		// Acts only on the first status (seq 0) with exactly two members. CheckIsOwner picks the
		// one device that builds the status.
		if( webSocket.GameStatus.seq == 0 && members.Count == 2 )
		{
			webSocket.CheckIsOwner();
			if ( webSocket.IsOwner )
			{
				GameStatusModel initialStatus = new GameStatusModel();
				initialStatus.players[0] = new PlayerModel();
				// This device is found by matching its generated uid, and goes in slot 0; the
				// other member goes in slot 1.
				initialStatus.players[0].player = members.Where( m => m.uid == WebSocketProtocol.GenerateUID() ).First();
				initialStatus.players[0].avatarIndex = (int)CustomSaveData.save_field.macaroonCostume;
				initialStatus.players[0].win = CustomSaveData.save_field.totalWinCount;
				initialStatus.players[0].conwin = CustomSaveData.save_field.nowConsecutiveCount;
				initialStatus.players[0].rate = m_Rate;
				initialStatus.players[0].score = m_Score;
				initialStatus.players[0].burst = CustomSaveData.save_field.totalBurstCount;
				initialStatus.players[1] = new PlayerModel();
				initialStatus.players[1].player = members.Where( m => m.uid != WebSocketProtocol.GenerateUID() ).First();
 
				initialStatus.total = 0;
				initialStatus.time = 0;
				initialStatus.balls = m_InitialBallIds;
				
				webSocket.UpdateGameStatus( initialStatus );
			}
		}
	}
	
	/// <summary>
	/// The flag is set for every call, but the match is suspended only when the member count is not
	/// 2. Whether that suspends matching or marks the rival as gone in the game depends on the
	/// current state.
	/// </summary>
	private void HandleRoomOtherMemberDisconnected( List< MemberModel > members )
	{
		
		m_IsRivalDisconnected = true;
		
		if( members.Count != 2 ) {
			if ( App.State.CurrentStateNo == ApplicationManager.STATE.MATCHING
			    || App.State.CurrentStateNo == ApplicationManager.STATE.MULTISTART )
				SuspendByWebSocketError( App.UI.GetCommonMessage( Message.Common_msg.ERROR_FATOL ) );
			
			if( App.State.CurrentStateNo == ApplicationManager.STATE.GAME )
				GameController.RivalDisconnect = true;
		}
		
		Debug.LogWarning ("WebSocketError: onRoomOtherMemberDisconnected");
	}
	
	private void HandleUnknownErrorOccured()
	{
		SuspendByWebSocketError( App.UI.GetCommonMessage( Message.Common_msg.ERROR_FATOL ) );
		
		Debug.LogWarning ("WebSocketError: onUnknownErrorOccured");
	}
	
	private void HandleRepliedGameStatus( GameStatusInfoModel gameStatus )
	{
		// GameStatusを返事するのは子機のみ、GameStatusを返事したあとは同期になる
	}
	
	/// <summary>
	/// Both branches record the match the same way. Only the seq 1 branch also fills in this
	/// device's own player fields and balls and sends the status back.
	/// </summary>
	private void HandleChangedGameStatus( GameStatusInfoModel gameStatus )
	{
		WebSocketManager webSocket = WebSocketManager.I;
		// ゲーム開始レスイベント処理
		if( gameStatus.seq == (int)GAMESTATUS_SEQ.HOST_REAEY )
		{
			PlayerModel playerModel = gameStatus.status.players.Where( p => p.player.uid == WebSocketProtocol.GenerateUID() ).First();
			PlayerModel rivalModel = gameStatus.status.players.Where( p => p.player.uid != WebSocketProtocol.GenerateUID() ).First();
			
			GameStatusModel status = gameStatus.status;
			// Captured before the next lines point status.balls at this device's own ids.
			int[] initialBallIds = status.balls;
			
			playerModel.avatarIndex = (int)CustomSaveData.save_field.macaroonCostume;
			playerModel.win = CustomSaveData.save_field.totalWinCount;
			playerModel.conwin = CustomSaveData.save_field.nowConsecutiveCount;
			playerModel.rate = m_Rate;
			playerModel.score = m_Score;
			playerModel.burst = CustomSaveData.save_field.totalBurstCount;

			// This device's balls replace the received ones in the reply, while the received ones
			// were saved above as the rival's.
			status.balls = m_InitialBallIds;
			webSocket.UpdateGameStatus( status );

			App.UI.Dialog.Close();

			
			// 結果同期イベント設定
			if ( onMatchingFinished != null )
			{
				onMatchingFinished( status, playerModel, rivalModel );
				// The consecutive counts are copied only when a listener is attached.
				PlayerResultConsecutive = playerModel.conwin;
				RivalResultConsecutive = rivalModel.conwin;
			}
			
			// The same result handler listens to both changed and replied statuses.
			// HandleChangedGameStatus stays subscribed, but it acts only on seq 1 and 2.
			webSocket.onChangedGameStatus += HandleUpdateGameStatusForSyncResult;
			webSocket.onRepliedGameStatus += HandleUpdateGameStatusForSyncResult;

			// マッチング成功情報保持
			m_Player = playerModel;
			m_Rival = rivalModel;
			m_RivalInitialBallIds = new int[initialBallIds.Length];
			// A separate copy, so later changes to the status array leave the stored rival ids as
			// they were.
			System.Array.Copy( initialBallIds, m_RivalInitialBallIds, initialBallIds.Length );

			if ( WebSocketManager.I.UsingGeoHash )
				Native.TrackPageView( "/multi/startnearby" );
			else
				Native.TrackPageView( "/multi/start" );
		}
		else if( gameStatus.seq == (int)GAMESTATUS_SEQ.CHILD_READY )
		{
			PlayerModel playerModel = gameStatus.status.players.Where( p => p.player.uid == WebSocketProtocol.GenerateUID() ).First();
			PlayerModel rivalModel = gameStatus.status.players.Where( p => p.player.uid != WebSocketProtocol.GenerateUID() ).First();
			
			GameStatusModel status = gameStatus.status;
			int[] initialBallIds = status.balls;
			
			App.UI.Dialog.Close();
			
			// 結果同期イベント設定
			if ( onMatchingFinished != null ) {
				onMatchingFinished( status, playerModel, rivalModel );
				PlayerResultConsecutive = playerModel.conwin;
				RivalResultConsecutive = rivalModel.conwin;
			}
			
			webSocket.onChangedGameStatus += HandleUpdateGameStatusForSyncResult;
			webSocket.onRepliedGameStatus += HandleUpdateGameStatusForSyncResult;
			
			// マッチング成功情報保持
			m_Player = playerModel;
			m_Rival = rivalModel;
			m_RivalInitialBallIds = new int[initialBallIds.Length];
			System.Array.Copy( initialBallIds, m_RivalInitialBallIds, initialBallIds.Length );

			if ( WebSocketManager.I.UsingGeoHash )
				Native.TrackPageView( "/multi/startnearby" );
			else
				Native.TrackPageView( "/multi/start" );
		}
		
	}
	
	// 結果のやり取り
	private void HandleUpdateGameStatusForSyncResult( GameStatusInfoModel gameStatus )
	{
		WebSocketManager webSocket = WebSocketManager.I;
		// The handshake runs in four steps. The owner at seq 2 sends its score. The other side at
		// seq 3 reads the owner's total and sends its own. The owner at seq 4 reads that total and
		// sends a completion. Both sides finish at seq 5.
		if ( gameStatus.seq == (int)GAMESTATUS_SEQ.CHILD_READY && webSocket.IsOwner ) // 子機のログリプライ
		{
			if ( m_IsSyncing ) SendResultScore( m_PlayerResultScore );
		}
		else if ( gameStatus.seq == (int)GAMESTATUS_SEQ.RESULT_SYNC && webSocket.IsOwner == false ) // 親機の結果同期リプライ
		{
			m_RivalResultScore = gameStatus.status.total;
			if ( m_IsSyncing ) SendResultScore( m_PlayerResultScore );
		}
		else if ( gameStatus.seq == 4 && webSocket.IsOwner ) // 子機の結果同期完了
		{
			m_RivalResultScore = gameStatus.status.total;
			if ( m_IsSyncing ) SendSyncComplete();
		}
		else if ( gameStatus.seq == 5 ) // 結果同期完了
		{
			if ( m_IsSyncing ) FinishSyncResult();
		}
		
		// Every status update received refills the timer, so the next poll waits a full interval.
		m_PollingTimer = m_PollingTimeMax;
	}
	
	private void HandleDisconnected()
	{
		// Finalized in every state, but the suspend follows only in the matching, multistart or
		// game states.
		WebSocketManager.I.Finalize();
		
		if ( App.State.CurrentStateNo == ApplicationManager.STATE.MATCHING
		    || App.State.CurrentStateNo == ApplicationManager.STATE.MULTISTART
		    || App.State.CurrentStateNo == ApplicationManager.STATE.GAME )
			SuspendByWebSocketError( App.UI.GetCommonMessage( Message.Common_msg.ERROR_FATOL ) );
	}
	
	private void HandleDetectOldApplication()
	{
		SuspendByWebSocketError( App.UI.GetCommonMessage( Message.Common_msg.ERROR_UPGRADE ) );
		
		Debug.LogWarning ("WebSocketError: onDetectOldApplication");
	}
	
	private void HandleUpdateTimeout()
	{
		// Suspends only during matching or multistart; the page view and warning are logged in
		// every state.
		if ( App.State.CurrentStateNo == ApplicationManager.STATE.MATCHING
		    || App.State.CurrentStateNo == ApplicationManager.STATE.MULTISTART )
			SuspendByWebSocketError( App.UI.GetCommonMessage( Message.Common_msg.ERROR_FATOL ) );

		Native.TrackPageView( "/timeout" );

		Debug.LogWarning ("WebSocketError: onUpdateTimeout");
	}
	
	/// <summary>
	/// For a non-multiplayer game this finishes at once, reporting whatever m_RivalResultScore
	/// already holds (0 after Reset).
	/// </summary>
	public void StartSyncResult( int playerLastScore, int rivalLastScore )
	{
		m_PlayerResultScore = playerLastScore;
		m_RivalLastScore = rivalLastScore;
		m_IsSyncing = true;
		
		// PvPだけ。なぜこんな書き方だかはGameControlを見て
		if ( App.GameControl.IsMultiPlaying ) StartCoroutine( "IE_UpdateSyncResult" );
		else FinishSyncResult();
	}
	
	private void SendResultScore( int total )
	{
		GameStatusModel resultStatus = new GameStatusModel();
		resultStatus.players[0] = new PlayerModel();
		resultStatus.players[1] = new PlayerModel();
		resultStatus.total = total;
		resultStatus.time = 0;
		// A single-element array; both player slots are empty models, since only total carries the
		// score.
		resultStatus.balls = new int[1]; // サーバー側でセットされてしまっている可能性がある
		
		WebSocketManager.I.UpdateGameStatus( resultStatus );
	}
	
	private void SendSyncComplete()
	{
		GameStatusModel resultStatus = new GameStatusModel();
		resultStatus.players[0] = new PlayerModel();
		resultStatus.players[1] = new PlayerModel();
		// The completion message carries no score, so total is 0.
		resultStatus.total = 0;
		resultStatus.time = 0;
		resultStatus.balls = new int[1]; // サーバー側でセットされてしまっている可能性がある;
		
		WebSocketManager.I.UpdateGameStatus( resultStatus );
	}
	
	/// <summary>
	/// Runs once per frame until the rival is marked disconnected.
	/// </summary>
	private System.Collections.IEnumerator IE_UpdateSyncResult()
	{
		while( true )
		{
			if ( m_IsRivalDisconnected == true )
			{
				m_RivalResultScore = m_RivalLastScore;
				FinishSyncResult();
				break;
			}
			
			m_PollingTimer -= Time.deltaTime;
			if( m_PollingTimer < 0 )
			{
				if( m_PollingCount > m_PollingCountMax )
				{
					m_IsRivalDisconnected = true;
					// Skips the yield, so the next pass in the same frame sees the flag and
					// finishes with the last known rival score.
					continue;
				}
				// Opens the waiting dialog only if no dialog is already showing, so repeated polls
				// don't stack messages.
				if ( App.UI.Dialog.gameObject.activeSelf == false )
					App.UI.Dialog.ShowMessage( App.UI.GetCommonMessage( Message.Common_msg.WAITING ) );

				WebSocketManager.I.RequestGameStatus();

				
				m_PollingTimer = m_PollingTimeMax;
				m_PollingCount ++;
			}
			
			yield return null;
		}
	}
	
	private void FinishSyncResult()
	{
		m_IsSyncing = false;
		App.UI.Dialog.Close();
		// When called from inside the coroutine, the break that follows also ends it.
		if ( App.GameControl.IsMultiPlaying ) StopCoroutine( "IE_UpdateSyncResult" );
		
		if ( onResultSyncFinished != null ) onResultSyncFinished ( m_PlayerResultScore, m_RivalResultScore );
	}
	
	public void SendGameMessage( GameMessageModel gameMessage )
	{
		WebSocketManager.I.SendMessageData( gameMessage );
	}
	
	private void SuspendByWebSocketError( string message )
	{
		// The state change to MODESELECT and the fade in happen only once the fade out completes.
		// The OK dialog and the error callback run right away.
		App.GameControl.SendMessage( "OnRequestTitleFadeStart" );
		App.UI.FadeOut( delegate() {
			App.GameControl.SendMessage( "OnCompleteTitleFadeOut" );
			App.State.Change( ApplicationManager.STATE.MODESELECT );
			App.UI.FadeIn( null, 1.0f );
			//非表示チョコの為の処置、マッチング時にエラーが発生するので
			if (  UIManager.ChocoFadeInFlag )
				App.UI.FadeChocoIn( null, 1.0f );
		}, 1.0f );
		
		App.UI.Dialog.ShowOK( message, delegate() {}  );
		// Raised before Reset, because Reset sets onSuspendedByError to null.
		if ( onSuspendedByError != null ) onSuspendedByError();
		
		Reset();
	}
}
