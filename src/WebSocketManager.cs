/*
 * Keeps one connection to the matching server and turns its traffic into events on the main
 * thread. Initialize makes a fresh Connection whose Run loop works on a thread pool task: it
 * receives text into a concurrent queue and sends from an outgoing channel. Update drains that
 * queue each frame, and Dispatch parses each text, stores the members or status and raises the
 * matching event. The join request is queued before the socket is even open, and every other send
 * goes after it. A connection lost without Close raises onDisconnected once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Client of the matching server (Property.MatchingUrl; http/https are taken as ws/wss). A
/// background loop queues what arrives; Update raises the events on the main thread.
/// </summary>
public class WebSocketManager : MonoBehaviour
{
	private static WebSocketManager s_Instance;

	/// <summary>The manager in the scene, made on a new GameObject when there is none.</summary>
	public static WebSocketManager I
	{
		get
		{
			if ( s_Instance == null )
			{
				s_Instance = (WebSocketManager)FindObjectOfType( typeof( WebSocketManager ) );
				if ( s_Instance == null )
					s_Instance = new GameObject( "WebSocketManager" ).AddComponent<WebSocketManager>();
			}
			return s_Instance;
		}
	}

	public event Action<List<MemberModel>> onRoomStatusChanged;
	public event Action<List<MemberModel>> onRoomOtherMemberDisconnected;
	public event Action onUpdateTimeout;
	public event Action onDisconnected;
	public event Action onDetectOldApplication;
	public event Action onUnknownErrorOccured;
	public event Action<GameStatusInfoModel> onChangedGameStatus;
	public event Action<GameStatusInfoModel> onRepliedGameStatus;
	public event Action<bool, MemberModel, GameMessageModel> onMessageReceived;

	/// <summary>Nearby play: the join carries a geohash of the device location as its matching key.</summary>
	public bool UsingGeoHash;

	private bool m_IsOwner;
	public bool IsOwner { get { return m_IsOwner; } }

	private GameStatusInfoModel m_GameStatus;
	/// <summary>The room's latest game status known here (null until the room is made).</summary>
	public GameStatusInfoModel GameStatus { get { return m_GameStatus; } }

	private List<MemberModel> m_Members;
	private MemberModel m_Self;
	private Connection m_Connection;
	private bool m_JoinPending;

	/// <summary>Connects to the matching server; the join goes out on the next Update (or send).</summary>
	public void Initialize()
	{
		// Closing first detaches the old Connection, so its remaining queued messages and its loss
		// are never dispatched.
		CloseConnection();
		m_GameStatus = null;
		m_Members = null;
		m_IsOwner = false;

		string uid = WebSocketProtocol.GenerateUID();
		m_Self = new MemberModel();
		m_Self.uid = uid;
		// The display name comes from the first four uid characters: a uid starting 3f2a gives
		// Player3F2A.
		m_Self.name = "Player" + uid.Substring( 0, 4 ).ToUpperInvariant();
		if ( UsingGeoHash ) Input.location.Start();

		Connection connection = new Connection();
		m_Connection = connection;
		// The join is queued through SendJoinIfPending on the next Update or Send. The channel
		// holds it until the socket connects, so it goes out before anything else.
		m_JoinPending = true;
		Uri uri;
		try
		{
			uri = ToWebSocketUri( Property.MatchingUrl );
		}
		catch ( Exception e )
		{
			Debug.LogWarning( "WebSocketManager: bad matching url " + Property.MatchingUrl + ": " + e.Message );
			// Marking the fresh connection lost makes the next Update close it and raise
			// onDisconnected.
			connection.Lost = true;
			return;
		}
		Task.Run( () => connection.Run( uri ) );
	}

	/// <summary>Closes the connection and clears every handler.</summary>
#pragma warning disable 0465
	public void Finalize()
#pragma warning restore 0465
	{
		CloseConnection();
		m_GameStatus = null;
		m_Members = null;
		m_IsOwner = false;
		onRoomStatusChanged = null;
		onRoomOtherMemberDisconnected = null;
		onUpdateTimeout = null;
		onDisconnected = null;
		onDetectOldApplication = null;
		onUnknownErrorOccured = null;
		onChangedGameStatus = null;
		onRepliedGameStatus = null;
		onMessageReceived = null;
	}

	/// <summary>Stores a new room status (the server raises seq by one) and pushes it to the other member.</summary>
	public void UpdateGameStatus( GameStatusModel status )
	{
		Send( WebSocketProtocol.UpdateStatus( status ) );
	}

	/// <summary>Asks for the room's current status; the answer raises onRepliedGameStatus.</summary>
	public void RequestGameStatus()
	{
		Send( WebSocketProtocol.RequestStatus() );
	}

	/// <summary>Sends a message to the whole room (the sender gets it back with isSelf true).</summary>
	public void SendMessageData( GameMessageModel message )
	{
		Send( WebSocketProtocol.Message( message ) );
	}

	/// <summary>The first member of the room is its owner.</summary>
	public void CheckIsOwner()
	{
		// This uses the member order from the last room or member_left message. It is not
		// recomputed on its own, so call it after those arrive.
		m_IsOwner = m_Members != null && m_Members.Count > 0 && m_Self != null && m_Members[0].uid == m_Self.uid;
	}

	void Update()
	{
		Connection connection = m_Connection;
		if ( connection == null ) return;
		SendJoinIfPending();
		// Lost is read before the queue is drained. Run enqueues everything before it sets Lost,
		// so every message that arrived before the loss is dispatched before onDisconnected.
		bool lost = connection.Lost;
		string text;
		// The identity check stops dispatching when a handler calls Initialize or Finalize, which
		// replace or clear m_Connection. In that case the lost branch below is skipped too.
		while ( connection == m_Connection && connection.Received.TryDequeue( out text ) )
			Dispatch( text );
		if ( lost && connection == m_Connection )
		{
			CloseConnection();
			Debug.LogWarning( "WebSocketManager: connection lost" );
			if ( onDisconnected != null ) onDisconnected();
		}
	}

	void OnDestroy()
	{
		CloseConnection();
	}

	private void SendJoinIfPending()
	{
		if ( !m_JoinPending || m_Connection == null ) return;
		// The flag is cleared before sending, so the join is queued only once per connection.
		m_JoinPending = false;
		string geohash = null;
		if ( UsingGeoHash )
		{
			LocationInfo location = Input.location.lastData;
			geohash = WebSocketProtocol.GeoHash( location.latitude, location.longitude );
		}
		m_Connection.Send( WebSocketProtocol.Join( m_Self, WebSocketProtocol.UserRate, Property.AppVersion, geohash ) );
	}

	private void Send( string text )
	{
		if ( m_Connection == null ) return;
		SendJoinIfPending();
		m_Connection.Send( text );
	}

	private void CloseConnection()
	{
		Connection connection = m_Connection;
		// The field is cleared before Close, so from then on Update and Send ignore the old
		// connection.
		m_Connection = null;
		m_JoinPending = false;
		if ( connection != null ) connection.Close();
	}

	private void Dispatch( string text )
	{
		string type;
		List<MemberModel> members = null;
		GameStatusInfoModel status = null;
		MemberModel member = null;
		GameMessageModel message = null;
		try
		{
			JsonNode node = JsonNode.Parse( text );
			type = (string)node["type"];
			JsonSerializerOptions options = WebSocketProtocol.JsonOptions;
			if ( node["members"] != null ) members = node["members"].Deserialize<List<MemberModel>>( options );
			if ( node["status"] != null ) status = node["status"].Deserialize<GameStatusInfoModel>( options );
			if ( node["member"] != null ) member = node["member"].Deserialize<MemberModel>( options );
			if ( node["message"] != null ) message = node["message"].Deserialize<GameMessageModel>( options );
		}
		catch ( Exception e )
		{
			Debug.LogWarning( "WebSocketManager: unreadable message " + text + ": " + e.Message );
			// A null type falls to the default branch, so unreadable text raises
			// onUnknownErrorOccured. Text without a type key casts to null and does the same.
			type = null;
		}

		switch ( type )
		{
		case "room":
			// A room without members gives an empty list, so CheckIsOwner then reports false.
			m_Members = members ?? new List<MemberModel>();
			m_GameStatus = status;
			if ( onRoomStatusChanged != null ) onRoomStatusChanged( m_Members );
			break;
		case "status_changed":
			// If the status key is absent from the text, the stored status becomes null.
			m_GameStatus = status;
			if ( onChangedGameStatus != null ) onChangedGameStatus( status );
			break;
		case "status_replied":
			m_GameStatus = status;
			if ( onRepliedGameStatus != null ) onRepliedGameStatus( status );
			break;
		case "message":
			bool isSelf = member != null && m_Self != null && member.uid == m_Self.uid;
			if ( onMessageReceived != null ) onMessageReceived( isSelf, member, message );
			break;
		case "member_left":
			m_Members = members ?? new List<MemberModel>();
			if ( onRoomOtherMemberDisconnected != null ) onRoomOtherMemberDisconnected( m_Members );
			break;
		case "old_version":
			if ( onDetectOldApplication != null ) onDetectOldApplication();
			break;
		case "timeout":
			if ( onUpdateTimeout != null ) onUpdateTimeout();
			break;
		default:
			if ( type == "error" ) Debug.LogWarning( "WebSocketManager: server error " + text );
			if ( onUnknownErrorOccured != null ) onUnknownErrorOccured();
			break;
		}
	}

	private static Uri ToWebSocketUri( string url )
	{
		if ( url.StartsWith( "http://", StringComparison.OrdinalIgnoreCase ) ) url = "ws://" + url.Substring( 7 );
		else if ( url.StartsWith( "https://", StringComparison.OrdinalIgnoreCase ) ) url = "wss://" + url.Substring( 8 );
		return new Uri( url );
	}

	/// <summary>One socket: connect, send what is queued in order, queue what arrives.</summary>
	private sealed class Connection
	{
		public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();
		public volatile bool Lost;
		/// <summary>
		/// Set by Close. It keeps Run from marking the connection lost, so a deliberate close never
		/// raises onDisconnected.
		/// </summary>
		private volatile bool m_Closing;
		private readonly ClientWebSocket m_Socket = new ClientWebSocket();
		private readonly Channel<string> m_Outgoing = Channel.CreateUnbounded<string>( new UnboundedChannelOptions { SingleReader = true } );

		public void Send( string text )
		{
			// Once the writer is completed, TryWrite returns false, so text sent after Close or
			// after Run ends is dropped.
			m_Outgoing.Writer.TryWrite( text );
		}

		/// <summary>Sends what is queued, then closes; the socket is dropped if that takes over 3 s.</summary>
		public void Close()
		{
			if ( m_Closing ) return;
			m_Closing = true;
			// Completing the writer lets SendLoop send what is left and then the close frame. The
			// abort 3000 ms later ends the receive in Run if the server never answers.
			m_Outgoing.Writer.TryComplete();
			Task.Delay( 3000 ).ContinueWith( t => { try { m_Socket.Abort(); } catch ( Exception ) { } } );
		}

		public async Task Run( Uri uri )
		{
			Task sender = null;
			try
			{
				using ( CancellationTokenSource timeout = new CancellationTokenSource( TimeSpan.FromSeconds( 10 ) ) )
					await m_Socket.ConnectAsync( uri, timeout.Token );
				// The send loop starts only once connected, so anything queued earlier waits in
				// the channel.
				sender = SendLoop();
				byte[] buffer = new byte[8192];
				StringBuilder text = new StringBuilder();
				while ( true )
				{
					WebSocketReceiveResult result = await m_Socket.ReceiveAsync( new ArraySegment<byte>( buffer ), CancellationToken.None );
					if ( result.MessageType == WebSocketMessageType.Close ) break;
					text.Append( Encoding.UTF8.GetString( buffer, 0, result.Count ) );
					// Messages larger than the 8192-byte buffer arrive in parts, which are
					// appended until EndOfMessage.
					if ( !result.EndOfMessage ) continue;
					Received.Enqueue( text.ToString() );
					text.Clear();
				}
			}
			catch ( Exception )
			{
			}
			// This is reached on a close frame or any exception. The writer is completed so
			// SendLoop stops, and SendLoop gets up to 2 s to finish before the socket is disposed.
			if ( !m_Closing ) Lost = true;
			m_Outgoing.Writer.TryComplete();
			if ( sender != null )
			{
				try { await sender.WaitAsync( TimeSpan.FromSeconds( 2 ) ); } catch ( Exception ) { }
			}
			m_Socket.Dispose();
		}

		private async Task SendLoop()
		{
			try
			{
				// WaitToReadAsync returns false once the writer is completed and the queue is
				// empty, which ends the loop.
				while ( await m_Outgoing.Reader.WaitToReadAsync() )
				{
					string text;
					while ( m_Outgoing.Reader.TryRead( out text ) )
					{
						if ( m_Socket.State != WebSocketState.Open ) return;
						await m_Socket.SendAsync( new ArraySegment<byte>( Encoding.UTF8.GetBytes( text ) ), WebSocketMessageType.Text, true, CancellationToken.None );
					}
				}
				if ( m_Closing && m_Socket.State == WebSocketState.Open )
					await m_Socket.CloseOutputAsync( WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None );
			}
			catch ( Exception )
			{
				// Aborting also fails the pending receive in Run, so a send failure ends the whole
				// connection.
				try { m_Socket.Abort(); } catch ( Exception ) { }
			}
		}
	}
}
