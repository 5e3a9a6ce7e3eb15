using UnityEngine;
using System.Linq;

/// <summary>
/// 対戦管理
/// One per game (AppStateGame.Init makes it, OnClean destroys it). It keeps the score, makes the
/// BlockManager, shows scores, names and ranks, and in versus play exchanges GameMessageModel with
/// the rival. At the end it syncs the result, records it and enters RESULT.
/// </summary>
public class BattleManager : AppStateGameEventReceiverBase
{
	private static BattleManager m_Instance;

	// 最後の対戦結果 (次のゲームまで残る)
	public static AppStateResult.KIND LastResult = AppStateResult.KIND.NUM;

	public int playerScore;
	public BlockManager blockManager;
	// ゲーム開始後にセット
	public Circle playerCircle;
	public RivalCircle rivalCircle;

	// 勝利演出を見せてからリザルトへ
	[SerializeField]
	private float victoryDisplayTime = 2.0f;

	private int m_RivalScore;
	private int[] m_RivalBalls;
	private int m_SentScore = -1;
	private int[] m_SentBalls;
	private bool m_BurstSent;

	/// <summary>
	/// The live BattleManager, else null.
	/// </summary>
	public static BattleManager GetInstance()
	{
		return m_Instance != null ? m_Instance : null;
	}

	void Awake()
	{
		m_Instance = this;
		GameObject obj = Instantiate(App.GameControl.BlockManagerPrefab) as GameObject;
		obj.transform.parent = transform;
		blockManager = obj.GetComponent<BlockManager>();
	}

	void OnDestroy()
	{
		MatchingController matching = Singleton<MatchingController>.GetInstance();
		if (matching != null)
		{
			matching.onGameMessageRecieved -= HandleGameMessageRecieved;
			matching.onResultSyncFinished -= HandleResultSyncFinished;
		}
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	public override void RegisterEvents(AppStateGame gameState)
	{
		gameState.GameReady += HandleGameReady;
		gameState.GameStarted += HandleGameStarted;
		gameState.RemovedFromCircle += HandleRemovedFromCircle;
		gameState.GameCompleted += HandleGameCompleted;
	}

	public override void UnregisterEvents(AppStateGame gameState)
	{
		gameState.GameReady -= HandleGameReady;
		gameState.GameStarted -= HandleGameStarted;
		gameState.RemovedFromCircle -= HandleRemovedFromCircle;
		gameState.GameCompleted -= HandleGameCompleted;
	}

	/// <summary>
	/// スコア加算 (bonus: the all-clear bonus; it counts the same)
	/// </summary>
	public void AddScore(int score, bool bonus)
	{
		playerScore += score;
		BattleStatusUI status = Singleton<BattleStatusUI>.GetInstance();
		if (status != null)
		{
			status.SetScore(playerScore);
		}
	}

	/// <summary>
	/// バースト送信: in versus tells the rival once that the player burst.
	/// </summary>
	public void GameStateBurst()
	{
		if (App.GameControl.IsMultiPlaying && !m_BurstSent)
		{
			m_BurstSent = true;
			SendGameMessage(0);
		}
	}

	/// <summary>
	/// Sends the player's score, ring ids, the ojama just shot and the burst to the rival.
	/// </summary>
	public void SendGameMessage(int ojama)
	{
		if (!App.GameControl.IsMultiPlaying)
		{
			return;
		}
		GameMessageModel message = new GameMessageModel();
		message.score = playerScore;
		message.balls = (playerCircle != null && playerCircle.balls != null) ? playerCircle.GetBallIds() : new int[0];
		message.ojama = ojama;
		message.burst = m_BurstSent;
		m_SentScore = message.score;
		m_SentBalls = message.balls;
		Singleton<MatchingController>.GetInstance().SendGameMessage(message);
	}

	void Update()
	{
		// スコアかサークルが変わったら送る
		if (!App.GameControl.IsMultiPlaying || playerCircle == null || playerCircle.balls == null)
		{
			return;
		}
		if (playerScore != m_SentScore || m_SentBalls == null
		    || !playerCircle.GetBallIds().SequenceEqual(m_SentBalls))
		{
			SendGameMessage(0);
		}
	}

	private void HandleGameReady(object sender, GameReadyEventArgs e)
	{
		BattleStatusUI status = Singleton<BattleStatusUI>.GetInstance();
		if (status != null)
		{
			status.Reset();
		}

		if (!App.GameControl.IsMultiPlaying)
		{
			if (status != null)
			{
				status.SetPlayerStatus(string.Empty, App.GameControl.GetClassList(CustomSaveData.save_field.totalWinCount));
			}
			return;
		}

		// 対戦中 (途中で終了したら負けになる)
		CustomSaveData.save_field.nowVersusFlag = true;
		CustomSaveData.Save();

		MatchingController matching = Singleton<MatchingController>.GetInstance();
		if (status != null)
		{
			int playerWin = matching.Player != null ? matching.Player.win : CustomSaveData.save_field.totalWinCount;
			int rivalWin = matching.Rival != null ? matching.Rival.win : 0;
			status.SetPlayerStatus(matching.PlayerName, App.GameControl.GetClassList(playerWin));
			status.SetRivalStatus(matching.RivalName, App.GameControl.GetClassList(rivalWin));
		}
		matching.onGameMessageRecieved -= HandleGameMessageRecieved;
		matching.onGameMessageRecieved += HandleGameMessageRecieved;
	}

	private void HandleGameStarted(object sender, GameStartedEventArgs e)
	{
		GameObject circleObj = GameObject.FindGameObjectWithTag("Circle");
		if (circleObj != null)
		{
			playerCircle = circleObj.GetComponent<Circle>();
		}
		rivalCircle = FindObjectOfType(typeof(RivalCircle)) as RivalCircle;

		// 開始前に届いたライバルのサークル
		if (rivalCircle != null && m_RivalBalls != null && !rivalCircle.GetBallIds().SequenceEqual(m_RivalBalls))
		{
			rivalCircle.InitCircle(m_RivalBalls);
		}
	}

	private void HandleRemovedFromCircle(object sender, RemovedFromCircleEventArgs e)
	{
		AddScore(e.GetScore, false);
	}

	private void HandleGameCompleted(object sender, GameCompletedEventArgs e)
	{
		MatchingController matching = Singleton<MatchingController>.GetInstance();
		matching.onResultSyncFinished -= HandleResultSyncFinished;
		matching.onResultSyncFinished += HandleResultSyncFinished;
		matching.StartSyncResult(playerScore, m_RivalScore);
	}

	/// <summary>
	/// ライバルからのメッセージ: score, ring, ojama and burst.
	/// </summary>
	private void HandleGameMessageRecieved(GameMessageModel message)
	{
		if (message == null)
		{
			return;
		}

		m_RivalScore = message.score;
		BattleStatusUI status = Singleton<BattleStatusUI>.GetInstance();
		if (status != null)
		{
			status.SetRivalScore(message.score);
		}

		if (message.balls != null)
		{
			m_RivalBalls = message.balls;
			if (rivalCircle != null && (rivalCircle.balls == null || !rivalCircle.GetBallIds().SequenceEqual(message.balls)))
			{
				rivalCircle.InitCircle(message.balls);
			}
		}

		if (message.ojama > 0)
		{
			blockManager.ReceiveOjama(message.ojama);
		}

		if (message.burst)
		{
			GameController.RivalBurstFlag = true;
		}
	}

	/// <summary>
	/// 結果同期完了: records a versus result, then RESULT (after the victory effect on a win).
	/// </summary>
	private void HandleResultSyncFinished(int playerResultScore, int rivalResultScore)
	{
		Singleton<MatchingController>.GetInstance().onResultSyncFinished -= HandleResultSyncFinished;
		if (!App.GameControl.IsMultiPlaying)
		{
			LastResult = AppStateResult.KIND.NUM;
			StartCoroutine(ChangeToResultAfter(0.0f));
			return;
		}

		AppStateResult.KIND result;
		// A burst decides only when one side burst (a rival leaving play counts as its burst);
		// otherwise the scores decide, a gone rival's being its last score from play.
		if (GameController.RivalBurstFlag && !GameController.PlayerBurstFlag)
		{
			result = AppStateResult.KIND.WIN;
		}
		else if (GameController.PlayerBurstFlag && !GameController.RivalBurstFlag)
		{
			result = AppStateResult.KIND.LOSE;
		}
		else if (playerResultScore > rivalResultScore)
		{
			result = AppStateResult.KIND.WIN;
		}
		else if (playerResultScore < rivalResultScore)
		{
			result = AppStateResult.KIND.LOSE;
		}
		else
		{
			result = AppStateResult.KIND.DRAW;
		}
		LastResult = result;

		CustomSaveData.SaveField save = CustomSaveData.save_field;
		save.totalBattleCount++;
		if (result == AppStateResult.KIND.WIN)
		{
			save.totalWinCount++;
			save.nowConsecutiveCount++;
			if (save.nowConsecutiveCount > save.maxConsecutiveCount)
			{
				save.maxConsecutiveCount = save.nowConsecutiveCount;
			}
		}
		else if (result == AppStateResult.KIND.LOSE)
		{
			save.totalLoseCount++;
			save.nowConsecutiveCount = 0;
		}
		if (GameController.PlayerBurstFlag)
		{
			save.totalBurstCount++;
		}
		save.nowVersusFlag = false;
		CustomSaveData.Save();

		if (result == AppStateResult.KIND.WIN)
		{
			GameUI.GetInstance().CreateVictoryEffect();
		}
		StartCoroutine(ChangeToResultAfter(result == AppStateResult.KIND.WIN ? victoryDisplayTime : 0.0f));
	}

	/// <summary>
	/// RESULT is entered from a later frame, never from inside the game state's own Update.
	/// </summary>
	private System.Collections.IEnumerator ChangeToResultAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (App.State.CurrentStateNo == ApplicationManager.STATE.GAME)
		{
			App.State.Change(ApplicationManager.STATE.RESULT);
		}
	}
}
