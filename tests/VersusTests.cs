/*
 * Runs versus matches end to end against an in-process matching server on a free local port, with
 * Rival clients that speak the raw WebSocket JSON protocol. Each Rival connects in its constructor
 * and runs a background receive loop that keeps every message and answers room and status_changed
 * pushes by seq, so the ready and result-sync steps run without the test driving them. Server must
 * run before NewRival, which reads its URL. Until interleaves game frames with short real sleeps
 * so the server and rival threads get to answer. Dispose aborts every rival, stops the server and
 * restores the app version a test may change.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using MatchingServer;
using UnityEngine;
using Xunit;
using STATE = ApplicationManager.STATE;

/// <summary>
/// The other player of a versus match, over the raw protocol: it joins, plays its part of the
/// status sequence (seq 1/2 ready, 3/4/5 result sync) as the game's own code does, sends game
/// messages and keeps everything that arrives.
/// </summary>
sealed class Rival : IDisposable
{
	readonly ClientWebSocket m_Socket = new ClientWebSocket();
	/// <summary>
	/// Send runs both on the test thread and on the receive loop through Answer, and a
	/// ClientWebSocket allows one send at a time, so sends are serialized here.
	/// </summary>
	readonly object m_SendLock = new object();
	/// <summary>
	/// Every parsed message, in arrival order; each query filters it again, so it sees whatever has
	/// arrived by the time it is called.
	/// </summary>
	readonly ConcurrentQueue<JsonObject> m_Received = new ConcurrentQueue<JsonObject>();
	/// <summary>
	/// Fresh per instance; compared with room members to decide ownership and to drop this side's
	/// own echoed game messages.
	/// </summary>
	public readonly string Uid = Guid.NewGuid().ToString();
	public string Name = "Rival";
	/// <summary>
	/// The ring this rival reports in its ready status; tests expect the game's rival circle to
	/// show exactly these ids.
	/// </summary>
	public int[] Balls = { 0, 1, 2, 3, 4, 0, 1, 2, 3 };
	/// <summary>
	/// Win goes into the player entry and so into the rank the game shows; ResultTotal is the total
	/// sent when this side takes part in the result sync.
	/// </summary>
	public int Win, ResultTotal;
	/// <summary>
	/// With PlaysReady false the rival never writes seq 1 or 2, so matching stalls in the room;
	/// with PlaysSync false it never answers seq 3 or 4.
	/// </summary>
	public bool PlaysReady = true, PlaysSync = true;
	/// <summary>
	/// Written on the receive loop and read by the test thread.
	/// </summary>
	public volatile bool IsOwner, InRoom;

	/// <summary>
	/// Blocks until connected, so a failed connect throws here; only then does the receive loop
	/// start on the thread pool.
	/// </summary>
	public Rival(string url)
	{
		m_Socket.ConnectAsync(new Uri(url), CancellationToken.None).GetAwaiter().GetResult();
		Task.Run(Receive);
	}

	/// <summary>
	/// Returns this so a rival can be made and joined in one expression; only nearby matching
	/// passes a geohash.
	/// </summary>
	public Rival Join(string geohash = null)
	{
		Send(new JsonObject { ["type"] = "join", ["uid"] = Uid, ["name"] = Name, ["rate"] = 15000, ["version"] = "1", ["geohash"] = geohash });
		return this;
	}

	public void Message(int score, int[] balls, int ojama = 0, bool burst = false)
	{
		Send(new JsonObject { ["type"] = "message", ["message"] = new JsonObject { ["score"] = score, ["balls"] = Ids(balls), ["ojama"] = ojama, ["burst"] = burst } });
	}

	// The owner starts the result sync (seq 3) with its total.
	public void SendResult() { Status(null, ResultTotal, new[] { 0 }); }

	/// <summary>
	/// Drops the connection without a close handshake, which the server and game see as the rival
	/// leaving; the receive loop then ends through its catch.
	/// </summary>
	public void Abort() { m_Socket.Abort(); }

	public void Dispose() { m_Socket.Abort(); m_Socket.Dispose(); }

	// The seq numbers pushed to this side (status_changed), in order.
	public int[] Seqs() { return Of("status_changed").Select(SeqOf).ToArray(); }

	// The status pushed with that seq, or null.
	public JsonNode Status(int seq) { return Of("status_changed").Where(m => SeqOf(m) == seq).Select(m => m["status"]["status"]).FirstOrDefault(); }

	// The game messages the game sent (not this side's own coming back).
	public JsonNode[] FromGame() { return Of("message").Where(m => (string)m["member"]["uid"] != Uid).Select(m => m["message"]).ToArray(); }

	public static int[] IdsOf(JsonNode balls) { return balls.AsArray().Select(b => b.GetValue<int>()).ToArray(); }

	/// <summary>
	/// Enumerating a ConcurrentQueue walks a snapshot, so this is safe to call while the receive
	/// loop keeps adding.
	/// </summary>
	IEnumerable<JsonObject> Of(string type) { return m_Received.Where(m => (string)m["type"] == type); }

	/// <summary>
	/// Both room and status_changed messages carry status.seq.
	/// </summary>
	static int SeqOf(JsonObject m) { return m["status"]["seq"].GetValue<int>(); }

	static JsonArray Ids(int[] ids) { return new JsonArray(ids.Select(i => (JsonNode)i).ToArray()); }

	/// <summary>
	/// The player entry this side writes for itself; with Win = 120 the game's rival rank label
	/// differs from the rank for 0 wins.
	/// </summary>
	JsonObject Me()
	{
		return new JsonObject { ["player"] = new JsonObject { ["uid"] = Uid, ["name"] = Name }, ["avatarIndex"] = 0, ["win"] = Win, ["conwin"] = 0, ["rate"] = 15000, ["score"] = 15000, ["burst"] = 0 };
	}

	/// <summary>
	/// With null players, two empty entries are sent; the result-sync steps use this, since only
	/// total matters there.
	/// </summary>
	void Status(JsonArray players, int total, int[] balls)
	{
		players = players ?? new JsonArray(new JsonObject(), new JsonObject());
		Send(new JsonObject { ["type"] = "update_status", ["status"] = new JsonObject { ["players"] = players, ["total"] = total, ["time"] = 0, ["balls"] = Ids(balls) } });
	}

	void Send(JsonObject message)
	{
		lock (m_SendLock)
			m_Socket.SendAsync(Encoding.UTF8.GetBytes(message.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
	}

	/// <summary>
	/// A message can span several frames, so text is gathered until EndOfMessage before parsing. A
	/// close frame ends the loop, and any exception from an abort, dispose or bad JSON ends it
	/// without a report.
	/// </summary>
	async Task Receive()
	{
		byte[] buffer = new byte[1 << 16];
		StringBuilder text = new StringBuilder();
		try
		{
			while (true)
			{
				WebSocketReceiveResult result = await m_Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (result.MessageType == WebSocketMessageType.Close) return;
				text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
				if (!result.EndOfMessage) continue;
				JsonObject message = (JsonObject)JsonNode.Parse(text.ToString());
				text.Clear();
				m_Received.Enqueue(message);
				Answer(message);
			}
		}
		catch (Exception) { }
	}

	/// <summary>
	/// members[0] is taken as the owner. Once two members are in and seq is 0, the owner writes seq
	/// 1 with itself first and a copy of the other member. The child answers seq 1 by swapping its
	/// own entry for Me(). In the result sync the child answers the owner's seq 3 with ResultTotal,
	/// and the owner answers seq 4 with 0, because its total already went out in seq 3.
	/// </summary>
	void Answer(JsonObject m)
	{
		string type = (string)m["type"];
		if (type == "room")
		{
			JsonArray members = m["members"].AsArray();
			IsOwner = (string)members[0]["uid"] == Uid;
			InRoom = members.Count == 2;
			if (IsOwner && InRoom && PlaysReady && SeqOf(m) == 0)
				Status(new JsonArray(Me(), new JsonObject { ["player"] = members[1].DeepClone() }), 0, Balls);
		}
		else if (type == "status_changed")
		{
			int seq = SeqOf(m);
			JsonNode status = m["status"]["status"];
			if (seq == 1 && !IsOwner && PlaysReady)
				Status(new JsonArray(status["players"].AsArray().Select(p => (string)p["player"]["uid"] == Uid ? Me() : p.DeepClone()).ToArray()), 0, Balls);
			else if (PlaysSync && ((seq == 3 && !IsOwner) || (seq == 4 && IsOwner)))
				Status(null, seq == 3 ? ResultTotal : 0, new[] { 0 });
		}
	}
}

/// <summary>
/// Versus play against the matching server stand-in, the test playing the rival.
/// </summary>
public class VersusTests : GameTest, IDisposable
{
	/// <summary>
	/// One case of the matching-error theory each.
	/// </summary>
	public enum Failure { OldVersion, NoRivalInTime, ServerStopped, RivalLeft, UnknownError }

	readonly string m_AppVersion = Property.AppVersion;
	readonly List<Rival> m_Rivals = new List<Rival>();
	MatchingServerApp m_Server;

	/// <summary>
	/// The class lists IDisposable again, so the interface maps to this method, which hides the
	/// base one. Rivals go first, then the server, then the app version is restored before the base
	/// cleanup.
	/// </summary>
	public new void Dispose()
	{
		m_Rivals.ForEach(r => r.Dispose());
		if (m_Server != null) m_Server.Dispose();
		Property.AppVersion = m_AppVersion;
		base.Dispose();
	}

	static MatchingController Matching { get { return Singleton<MatchingController>.GetInstance(); } }

	// Runs frames with some real time each, so the server and the rival can answer (a frame of
	// 1/60 s takes at least 5 ms: the 2 s result polls stay far apart from the answers).
	static bool Until(Func<bool> condition, float seconds = 10f)
	{
		return RunUntil(() => { Thread.Sleep(5); return condition(); }, seconds);
	}

	/// <summary>
	/// minVersion and waitLimit go straight to the server; the error theory raises the first for
	/// OldVersion and lowers the second to 0.3 for NoRivalInTime.
	/// </summary>
	void Server(int minVersion = 1, double waitLimit = 30)
	{
		// The test thread, the server and the rival share the thread pool: with a pool as small as
		// the cores, a blocked thread delays deliveries by whole seconds of game time.
		ThreadPool.SetMinThreads(16, 16);
		// Port 0 lets the OS choose a free port; WebSocketUrl gives the bound address, which the
		// game is then pointed at.
		m_Server = MatchingServerApp.Start("http://127.0.0.1:0", minVersion, waitLimit);
		Property.MatchingUrl = m_Server.WebSocketUrl;
	}

	// Clients the server holds waiting for a rival.
	int Waiting()
	{
		// Reads the server's private waiting collection by name; tests wait on its count so that
		// one side is queued before the other joins, which fixes who ends up first in the room.
		FieldInfo field = typeof(MatchingServerApp).GetField("m_Waiting", BindingFlags.Instance | BindingFlags.NonPublic);
		return ((ICollection)field.GetValue(m_Server)).Count;
	}

	Rival NewRival(Action<Rival> setup = null)
	{
		Rival rival = new Rival(m_Server.WebSocketUrl);
		m_Rivals.Add(rival);
		// Setup runs before any Join, so Win, Name or the Plays flags are already in place when
		// the first room message arrives.
		if (setup != null) setup(rival);
		return rival;
	}

	// Random matching with the game joining first (it owns the room) or second; runs to MULTISTART.
	Rival StartVersus(bool gameFirst, Action<Rival> setup = null)
	{
		Server();
		Rival rival = NewRival(setup);
		Scene.Frame();
		// Whoever is already waiting becomes members[0], the owner, when the other joins.
		if (gameFirst)
		{
			Manager.StartMultiPlay();
			Assert.True(Until(() => Waiting() == 1));
			rival.Join();
		}
		else
		{
			rival.Join();
			Assert.True(Until(() => Waiting() == 1));
			Manager.StartMultiPlay();
		}
		Assert.True(Until(() => App.State.CurrentStateNo == STATE.MULTISTART));
		return rival;
	}

	static void UntilPlaying()
	{
		Assert.True(Until(() => GameState != null && Get<bool>(GameState, "initialized")));
	}

	static string Text(object owner, string field) { return Get<Component>(owner, field).GetComponent<exSpriteFont>().text; }

	static string RivalScoreText { get { return Text(Singleton<BattleStatusUI>.GetInstance(), "rivalScoreLabel"); } }

	static CustomSaveData.SaveField SavedFields()
	{
		// The in-memory record is replaced before loading, so the values returned come from what
		// was saved, not from what was left in memory.
		CustomSaveData.save_field = new CustomSaveData.SaveField();
		CustomSaveData.Load();
		return CustomSaveData.save_field;
	}

	// ---- random versus

	[Fact]
	public void RandomVersusAsOwnerPlaysBothWaysAndWinsWhenTheRivalBursts()
	{
		// Starting from 12 wins, a win should save 13.
		CustomSaveData.save_field.totalWinCount = 12;
		Rival rival = StartVersus(gameFirst: true, r => { r.Win = 120; r.ResultTotal = 5000; });

		// The owner wrote the first status: itself first, with its own starting balls.
		JsonNode first = rival.Status(1);
		// The game's own uid, so the game is the owner and wrote itself first.
		Assert.Equal(WebSocketProtocol.GenerateUID(), (string)first["players"][0]["player"]["uid"]);
		Assert.Equal(Matching.InitialBallIds, Rival.IdsOf(first["balls"]));
		string me = Matching.PlayerName;
		Assert.False(string.IsNullOrEmpty(me));
		string rivalRank = App.GameControl.GetClassList(120);
		Assert.NotEqual(App.GameControl.GetClassList(0), rivalRank);
		UIMultiStart start = App.UI.MultiStart;
		Assert.Equal(new[] { me, App.GameControl.GetClassList(12), "Rival", rivalRank },
			new[] { "m_PlayerNameLabel", "m_PlayerRankLabel", "m_RivalNameLabel", "m_RivalRankLabel" }.Select(f => Text(start, f)));

		UntilPlaying();
		BattleStatusUI status = Singleton<BattleStatusUI>.GetInstance();
		Assert.Equal(new[] { me, "Rival", rivalRank }, new[] { "playerNameLabel", "rivalNameLabel", "rivalRankLabel" }.Select(f => Text(status, f)));
		RivalCircle rivalCircle = Get<RivalCircle>(GameState, "rivalCircle");
		Assert.Equal(rival.Balls, rivalCircle.GetBallIds());

		// The player's ring reaches the rival; a two-link chain scores and is shot as one ojama.
		Circle circle = Get<Circle>(GameState, "circle");
		Assert.True(Until(() => rival.FromGame().Any(m => Rival.IdsOf(m["balls"]).SequenceEqual(circle.GetBallIds()))));
		// Calls the ring's removal callback directly with its first three balls and a chain of 2,
		// without playing the clear.
		circle.onRemoveDelegate(3, circle.balls.Take(3).ToArray(), Vector3.zero, new Vector3[3], 2, false);
		Assert.True(Until(() => rival.FromGame().Any(m => (int)m["ojama"] == 1 && (int)m["score"] == GameParams.ScoreCombo2)));

		// The rival's message: its score shown, its ring replaced, its ojama flies in as two blocks.
		int[] ring = { 4, 3, 2, 1, 0 };
		// Id 6 is what the assertions below count as blocks; one ojama should add two of them.
		int blocks = circle.balls.Count(b => b.id == 6);
		rival.Message(1234, ring, ojama: 1);
		Assert.True(Until(() => BattleManager.GetInstance().blockManager.attackRivalChoco != null));
		Assert.Equal("1234", RivalScoreText);
		Assert.Equal(ring, rivalCircle.GetBallIds().Where(id => id != 6).ToArray());
		Assert.True(Until(() => circle.balls.Count(b => b.id == 6) == blocks + 2, 5f));

		// The rival bursts: the game ends, the result is synced (3, 4, 5) and, though the rival's
		// total is higher, recorded as a win.
		rival.Message(1234, ring, burst: true);
		Assert.True(Until(() => App.State.CurrentStateNo == STATE.RESULT, 20f));
		Assert.Equal(GameParams.ScoreCombo2, (int)rival.Status(3)["total"]);
		// A side gets status_changed only for the other side's writes: the game wrote 1, 3 and 5,
		// and the rival wrote 2 and 4.
		Assert.Equal(new[] { 1, 3, 5 }, rival.Seqs());
		Assert.Equal(AppStateResult.KIND.WIN, BattleManager.LastResult);
		CustomSaveData.SaveField save = SavedFields();
		// Battles 1, wins 12 + 1 = 13, losses 0, streak and best streak 1, bursts 0, because only
		// the rival burst.
		Assert.Equal(new[] { 1, 13, 0, 1, 1, 0 }, new[] { save.totalBattleCount, save.totalWinCount, save.totalLoseCount,
			save.nowConsecutiveCount, save.maxConsecutiveCount, save.totalBurstCount });
		Assert.False(save.nowVersusFlag);
		Assert.True(App.UI.ResultClear.IsOpen);
		Assert.Empty(Errors);
	}

	[Fact]
	public void RandomVersusAsChildBurstsUnderOjamaAndRecordsALoss()
	{
		// A loss should reset the streak to 0 while the best of 3 stays.
		CustomSaveData.save_field.nowConsecutiveCount = 3;
		CustomSaveData.save_field.maxConsecutiveCount = 3;
		Rival rival = StartVersus(gameFirst: false);

		// Only the owner wrote seq 1; the child answered (seq 2) with its own balls.
		UntilPlaying();
		Assert.Equal(new[] { 2 }, rival.Seqs());
		Assert.Equal(Matching.InitialBallIds, Rival.IdsOf(rival.Status(2)["balls"]));
		Assert.Equal(rival.Balls, Get<RivalCircle>(GameState, "rivalCircle").GetBallIds());
		Assert.Contains("TrackPageView /multi/start", Native.Calls);

		// Nine ojama are 18 blocks: the ring of 8 bursts, and the burst is sent to the rival.
		rival.Message(0, rival.Balls, ojama: 9);
		Assert.True(Until(() => rival.FromGame().Any(m => (bool)m["burst"]), 15f));
		// Here the rival owns the room, so it must open the result sync with seq 3.
		rival.SendResult();
		Assert.True(Until(() => App.State.CurrentStateNo == STATE.RESULT, 20f));
		Assert.Equal(new[] { 2, 4 }, rival.Seqs());
		Assert.Equal(AppStateResult.KIND.LOSE, BattleManager.LastResult);
		CustomSaveData.SaveField save = SavedFields();
		// Battles 1, wins 0, losses 1, streak 3 to 0, best stays 3, and one burst of the player's
		// own ring.
		Assert.Equal(new[] { 1, 0, 1, 0, 3, 1 }, new[] { save.totalBattleCount, save.totalWinCount, save.totalLoseCount,
			save.nowConsecutiveCount, save.maxConsecutiveCount, save.totalBurstCount });
		Assert.False(save.nowVersusFlag);
		Assert.Empty(Errors);
	}

	// At time-up the synced result totals decide, not the last live score.
	[Theory]
	[InlineData(0, AppStateResult.KIND.DRAW)]
	[InlineData(300, AppStateResult.KIND.LOSE)]
	public void AtTimeUpTheSyncedScoresDecide(int rivalTotal, AppStateResult.KIND expected)
	{
		Rival rival = StartVersus(gameFirst: true, r => r.ResultTotal = rivalTotal);
		UntilPlaying();
		// The live score of 500 would beat the game's own score if it decided; the rival's synced
		// total of 0 or 300 is expected to decide instead.
		rival.Message(500, rival.Balls);
		Assert.True(Until(() => RivalScoreText == "500"));
		// Pushing elapsed time to the maximum forces time-up on the next update.
		Set(GameState, "elapsedTime", GameParams.battleTimeMax);
		Assert.True(Until(() => App.State.CurrentStateNo == STATE.RESULT, 20f));
		Assert.Equal(expected, BattleManager.LastResult);
		Assert.Equal(rivalTotal, Matching.m_RivalResultScore);
		CustomSaveData.SaveField save = SavedFields();
		Assert.Equal(new[] { 1, 0, expected == AppStateResult.KIND.LOSE ? 1 : 0 }, new[] { save.totalBattleCount, save.totalWinCount, save.totalLoseCount });
		Assert.Empty(Errors);
	}

	// ---- the rules the sequence rests on

	[Fact]
	public void RivalLeavingDuringTheGameEndsItAsAWinWithTheRivalsLastScore()
	{
		Rival rival = StartVersus(gameFirst: false);
		UntilPlaying();
		rival.Message(700, rival.Balls);
		Assert.True(Until(() => RivalScoreText == "700"));
		rival.Abort();
		// The game must notice the drop before the result can be checked.
		Assert.True(Until(() => GameController.RivalDisconnect));
		Assert.True(Until(() => App.State.CurrentStateNo == STATE.RESULT, 10f));
		Assert.Equal(AppStateResult.KIND.WIN, BattleManager.LastResult);
		// With no sync, the rival's last live score is kept as its result.
		Assert.Equal(700, Matching.m_RivalResultScore);
		Assert.Equal(1, SavedFields().totalWinCount);
		Assert.Empty(Errors);
	}

	// Neither burst decides when both rings burst: the synced scores do (equal here).
	[Fact]
	public void WhenBothRingsBurstTheScoresDecide()
	{
		Rival rival = StartVersus(gameFirst: false);
		UntilPlaying();
		rival.Message(0, rival.Balls, ojama: 9);
		Assert.True(Until(() => rival.FromGame().Any(m => (bool)m["burst"]), 15f));
		rival.Message(0, rival.Balls, burst: true);
		// Waits until the rival's burst is registered so that both bursts are known before the
		// sync starts.
		Assert.True(Until(() => GameController.RivalBurstFlag));
		rival.SendResult();
		Assert.True(Until(() => App.State.CurrentStateNo == STATE.RESULT, 20f));
		Assert.Equal(AppStateResult.KIND.DRAW, BattleManager.LastResult);
		Assert.Empty(Errors);
	}

	[Fact]
	public void ResultPollingGivesUpAfterItsMaximumAndCountsTheSilentRivalAsGone()
	{
		// The rival never answers seq 3, so the game keeps polling for its total.
		Rival rival = StartVersus(gameFirst: true, r => r.PlaysSync = false);
		Matching.m_PollingCountMax = 2;
		UntilPlaying();
		rival.Message(900, rival.Balls);
		Assert.True(Until(() => RivalScoreText == "900"));
		Set(GameState, "elapsedTime", GameParams.battleTimeMax);
		Assert.True(Until(() => App.UI.Dialog.IsOpen));
		Assert.Equal(App.UI.GetCommonMessage(Message.Common_msg.WAITING), App.UI.Dialog.Text);
		Assert.True(Until(() => App.State.CurrentStateNo == STATE.RESULT, 30f));
		// With a maximum of 2, polling stops at the third count and the silent rival is marked as
		// gone; its last live score of 900 then beats the game and gives a loss.
		Assert.Equal(3, Matching.m_PollingCount);
		Assert.True(Matching.m_IsRivalDisconnected);
		Assert.Equal(900, Matching.m_RivalResultScore);
		Assert.Equal(AppStateResult.KIND.LOSE, BattleManager.LastResult);
		// Only the game's own writes 1 and 3 reach the rival; no 4 or 5 follow.
		Assert.Equal(new[] { 1, 3 }, rival.Seqs());
		Assert.False(App.UI.Dialog.IsOpen);
		Assert.Empty(Errors);
	}

	// ---- nearby versus

	[Fact]
	public void NearbyVersusPairsOnlyWithARivalOfTheSameLocationKey()
	{
		Server();
		StandInHost.SetLocation(35.681f, 139.767f);
		// A rival with a different location key waits first and must never be paired with the
		// game.
		Rival far = NewRival(r => r.Name = "Far").Join(WebSocketProtocol.GeoHash(34.702f, 135.495f));
		Assert.True(Until(() => Waiting() == 1));
		Scene.Frame();
		Manager.StartMultiPlayNearBy();
		// A count of 2 shows the game is queued beside the far rival, not matched with it.
		Assert.True(Until(() => Waiting() == 2));
		Assert.False(far.InRoom);

		NewRival(r => r.Name = "Near").Join(WebSocketProtocol.GeoHash(35.681f, 139.767f));
		Assert.True(Until(() => App.State.CurrentStateNo == STATE.MULTISTART));
		Assert.Equal("Near", Matching.RivalName);
		Assert.False(far.InRoom);
		// After the pairing only the far rival is still waiting.
		Assert.Equal(1, Waiting());
		Assert.Contains("TrackPageView /multi/nearby", Native.Calls);
		Assert.Contains("TrackPageView /multi/startnearby", Native.Calls);
		// Nearby matching logs its own page views instead of the random-match start.
		Assert.DoesNotContain("TrackPageView /multi/start", Native.Calls);
		Assert.Empty(Errors);
	}

	// ---- matching errors

	[Theory]
	[InlineData(Failure.OldVersion)]
	[InlineData(Failure.NoRivalInTime)]
	[InlineData(Failure.ServerStopped)]
	[InlineData(Failure.RivalLeft)]
	[InlineData(Failure.UnknownError)]
	public void MatchingErrorsFadeToModeSelectWithTheErrorDialog(Failure failure)
	{
		// Each failure is set up from the server side except UnknownError, which comes from the
		// version string the game sends.
		Server(minVersion: failure == Failure.OldVersion ? 2 : 1, waitLimit: failure == Failure.NoRivalInTime ? 0.3 : 30);
		if (failure == Failure.UnknownError) Property.AppVersion = "beta";
		Rival rival = null;
		if (failure == Failure.RivalLeft)
		{
			// This rival joins first and so owns the room, but never writes seq 1; the game sits
			// in the room until the rival drops.
			rival = NewRival(r => r.PlaysReady = false).Join();
			Assert.True(Until(() => Waiting() == 1));
		}
		Scene.Frame();
		Manager.StartMultiPlay();
		if (failure == Failure.ServerStopped)
		{
			Assert.True(Until(() => Waiting() == 1));
			// Stops the server while the game is queued, so its connection is cut mid-matching.
			m_Server.Stop();
		}
		if (failure == Failure.RivalLeft)
		{
			Assert.True(Until(() => rival.InRoom));
			rival.Abort();
		}

		Assert.True(Until(() => App.UI.Dialog.IsOpen));
		// The error dialog opens while still in MATCHING; the fade to mode select follows and
		// keeps the dialog open.
		Assert.Equal(STATE.MATCHING, App.State.CurrentStateNo);
		Assert.True(Until(() => App.State.CurrentStateNo == STATE.MODESELECT, 5f));
		Assert.True(App.UI.ModeSelect.IsOpen);
		Message.Common_msg text = failure == Failure.OldVersion ? Message.Common_msg.ERROR_UPGRADE : Message.Common_msg.ERROR_FATOL;
		Assert.Equal(App.UI.GetCommonMessage(text), App.UI.Dialog.Text);
		Assert.True(App.UI.Dialog.IsOpen);
		// After the failure the connection, game status and finish callback are all cleared.
		Assert.Null(Get<object>(WebSocketManager.I, "m_Connection"));
		Assert.Null(WebSocketManager.I.GameStatus);
		Assert.Null(Matching.onMatchingFinished);
		// Only the timeout case logs the timeout page view.
		Assert.Equal(failure == Failure.NoRivalInTime, Native.Calls.Contains("TrackPageView /timeout"));
		Assert.Empty(Errors);
	}
}
