// Stand-in for the game's matching server (versus play): pairs two waiting clients into a room,
// keeps the room's shared game status with a sequence number and relays game messages, over the
// project's own JSON protocol on a WebSocket at path /ws.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MatchingServer
{
	/// <summary>
	/// The running server. Client to server: join {uid, name, rate, version, geohash},
	/// update_status {status}, request_status, message {message}. Server to client: room {members,
	/// status}, status_changed {status}, status_replied {status}, message {member, message},
	/// member_left {members}, old_version {minVersion}, timeout, error {reason}.
	/// </summary>
	public sealed class MatchingServerApp : IDisposable
	{
		public const string RandomKey = "random";

		private readonly WebApplication m_App;
		private readonly int m_MinVersion;
		private readonly TimeSpan m_WaitLimit;
		private readonly object m_Lock = new object();
		private readonly Dictionary<string, Session> m_Waiting = new Dictionary<string, Session>();
		private int m_Stopped;

		/// <summary>The address it listens on, e.g. "http://127.0.0.1:5080" (the real port when 0 was asked).</summary>
		public string Url { get; private set; }

		/// <summary>The address a client connects to: Url with ws:// and the path /ws.</summary>
		public string WebSocketUrl { get { return "ws" + Url.Substring(4).TrimEnd('/') + "/ws"; } }

		/// <summary>Starts listening on url only (e.g. "http://127.0.0.1:5080"; port 0 picks a free one).</summary>
		public static MatchingServerApp Start(string url, int minVersion = 1, double waitLimitSeconds = 30)
		{
			var server = new MatchingServerApp(url, minVersion, waitLimitSeconds);
			server.m_App.StartAsync().GetAwaiter().GetResult();
			var addresses = server.m_App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
			server.Url = addresses != null && addresses.Addresses.Count > 0 ? addresses.Addresses.First() : url;
			return server;
		}

		private MatchingServerApp(string url, int minVersion, double waitLimitSeconds)
		{
			m_MinVersion = minVersion;
			m_WaitLimit = TimeSpan.FromSeconds(waitLimitSeconds);
			var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
			builder.WebHost.UseUrls(url);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			m_App = builder.Build();
			m_App.UseWebSockets();
			m_App.Map("/ws", async (HttpContext context) =>
			{
				if (!context.WebSockets.IsWebSocketRequest)
				{
					context.Response.StatusCode = 400;
					return;
				}
				// Sessions end when the client goes or the server stops.
				CancellationToken stopping = m_App.Lifetime.ApplicationStopping;
				using (var end = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, stopping))
				using (WebSocket socket = await context.WebSockets.AcceptWebSocketAsync())
					await RunSession(socket, end.Token);
			});
		}

		/// <summary>Blocks until the process is asked to shut down (Ctrl+C, SIGTERM) or Stop is called.</summary>
		public void WaitForShutdown() { m_App.WaitForShutdown(); }

		public void Stop()
		{
			if (Interlocked.Exchange(ref m_Stopped, 1) != 0) return;
			using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(2)))
				m_App.StopAsync(cancel.Token).GetAwaiter().GetResult();
			((IDisposable)m_App).Dispose();
		}

		public void Dispose() { Stop(); }

		private sealed class Session
		{
			public WebSocket Socket;
			public readonly Channel<string> Out = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
			public bool Joined;
			public string Uid, Name, Key;
			public Room Room;
			public CancellationTokenSource WaitCancel;
			public JsonObject Member() { return new JsonObject { ["uid"] = Uid, ["name"] = Name }; }
			public void Send(JsonObject message) { Out.Writer.TryWrite(message.ToJsonString()); }
		}

		private sealed class Room
		{
			public readonly List<Session> Members = new List<Session>();
			public int Seq;
			public JsonNode Status;
			public JsonArray MemberList() { return new JsonArray(Members.Select(m => (JsonNode)m.Member()).ToArray()); }
			public JsonObject StatusInfo() { return new JsonObject { ["seq"] = Seq, ["status"] = Status == null ? null : Status.DeepClone() }; }
		}

		private async Task RunSession(WebSocket socket, CancellationToken aborted)
		{
			var session = new Session { Socket = socket };
			Task sender = SendLoop(session);
			var buffer = new byte[8192];
			var text = new StringBuilder();
			try
			{
				while (socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), aborted);
					if (result.MessageType == WebSocketMessageType.Close) break;
					text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
					if (text.Length > 1 << 20) break;
					if (!result.EndOfMessage) continue;
					string request = text.ToString();
					text.Clear();
					lock (m_Lock) Handle(session, request);
				}
			}
			catch (Exception) { }
			lock (m_Lock) Leave(session);
			session.Out.Writer.TryComplete();
			try { await sender; } catch (Exception) { }
			try
			{
				if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
					await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(2));
			}
			catch (Exception) { }
		}

		private static async Task SendLoop(Session session)
		{
			try
			{
				await foreach (string text in session.Out.Reader.ReadAllAsync())
				{
					if (session.Socket.State != WebSocketState.Open) return;
					await session.Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None);
				}
			}
			catch (Exception) { }
		}

		// Called under m_Lock.
		private void Handle(Session session, string request)
		{
			JsonObject message;
			string type;
			try
			{
				message = JsonNode.Parse(request) as JsonObject;
				type = message == null ? null : (string)message["type"];
			}
			catch (Exception)
			{
				Error(session, "malformed json");
				return;
			}
			switch (type)
			{
				case "join": Join(session, message); break;
				case "update_status":
					if (session.Room == null) { Error(session, "not in a room"); break; }
					if (!(message["status"] is JsonObject)) { Error(session, "status missing"); break; }
					session.Room.Seq++;
					session.Room.Status = message["status"].DeepClone();
					foreach (Session other in session.Room.Members.Where(m => m != session))
						other.Send(new JsonObject { ["type"] = "status_changed", ["status"] = session.Room.StatusInfo() });
					break;
				case "request_status":
					if (session.Room == null) { Error(session, "not in a room"); break; }
					session.Send(new JsonObject { ["type"] = "status_replied", ["status"] = session.Room.StatusInfo() });
					break;
				case "message":
					if (session.Room == null) { Error(session, "not in a room"); break; }
					if (!(message["message"] is JsonObject)) { Error(session, "message missing"); break; }
					foreach (Session member in session.Room.Members)
						member.Send(new JsonObject { ["type"] = "message", ["member"] = session.Member(), ["message"] = message["message"].DeepClone() });
					break;
				default: Error(session, "unknown type"); break;
			}
		}

		private void Join(Session session, JsonObject message)
		{
			if (session.Joined) { Error(session, "already joined"); return; }
			string uid, name, geohash;
			int version;
			try
			{
				uid = (string)message["uid"];
				name = (string)message["name"];
				geohash = (string)message["geohash"];
				JsonNode v = message["version"];
				if (v == null || !int.TryParse(v.ToString(), out version)) { Error(session, "version missing"); return; }
			}
			catch (Exception)
			{
				Error(session, "malformed join");
				return;
			}
			if (string.IsNullOrEmpty(uid)) { Error(session, "uid missing"); return; }
			if (version < m_MinVersion)
			{
				session.Send(new JsonObject { ["type"] = "old_version", ["minVersion"] = m_MinVersion });
				return;
			}
			session.Joined = true;
			session.Uid = uid;
			session.Name = string.IsNullOrEmpty(name) ? "Player" : name;
			session.Key = string.IsNullOrEmpty(geohash) ? RandomKey : "geo:" + geohash;

			Session waiting;
			if (m_Waiting.TryGetValue(session.Key, out waiting))
			{
				m_Waiting.Remove(session.Key);
				waiting.WaitCancel.Cancel();
				var room = new Room();
				room.Members.Add(waiting);  // the one who waited is the owner
				room.Members.Add(session);
				foreach (Session member in room.Members)
				{
					member.Room = room;
					member.Send(new JsonObject { ["type"] = "room", ["members"] = room.MemberList(), ["status"] = room.StatusInfo() });
				}
				return;
			}
			m_Waiting[session.Key] = session;
			session.WaitCancel = new CancellationTokenSource();
			_ = WaitTimeout(session, session.WaitCancel.Token);
		}

		private async Task WaitTimeout(Session session, CancellationToken cancel)
		{
			try { await Task.Delay(m_WaitLimit, cancel); }
			catch (OperationCanceledException) { return; }
			lock (m_Lock)
			{
				Session waiting;
				if (!m_Waiting.TryGetValue(session.Key, out waiting) || waiting != session) return;
				m_Waiting.Remove(session.Key);
				session.Send(new JsonObject { ["type"] = "timeout" });
			}
		}

		// Called under m_Lock.
		private void Leave(Session session)
		{
			Session waiting;
			if (session.Key != null && m_Waiting.TryGetValue(session.Key, out waiting) && waiting == session)
			{
				m_Waiting.Remove(session.Key);
				session.WaitCancel.Cancel();
			}
			Room room = session.Room;
			if (room == null) return;
			session.Room = null;
			room.Members.Remove(session);
			foreach (Session other in room.Members)
				other.Send(new JsonObject { ["type"] = "member_left", ["members"] = room.MemberList() });
		}

		private static void Error(Session session, string reason)
		{
			session.Send(new JsonObject { ["type"] = "error", ["reason"] = reason });
		}
	}
}
