using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The app's jobs around the game: start, pause/retry, screens, rate, share texts, ranking text,
// review, web view, Google Play Games, sound, save data, quit/background, game effects.
public class AppJobTests : GameTest
{
	/// <summary>
	/// The Java class name that GPCalls filters the AndroidJavaObject call log by; calls made on
	/// any other class are left out.
	/// </summary>
	const string GP = "jp.brarovik.services.social.GooglePlusNative";

	// A restart of the app: the save fields are back to their defaults until the scene loads them.
	void Restart()
	{
		// Replacing the static field first means a value seen after Restart came from what
		// Scene.Load read, not from the object the test had edited.
		CustomSaveData.save_field = new CustomSaveData.SaveField();
		Scene.Load(DataFolder);
		Scene.Frame();
	}

	static AudioSource Source(string clip)
	{
		// Returns the first AudioSource whose clip has the given name, or null when no source
		// holds it; sources without a clip are skipped.
		return ((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource))).FirstOrDefault(s => s.clip != null && s.clip.name == clip);
	}

	static int Tracked(string page)
	{
		// Counts exact entries, so a test can tell a page tracked once from one tracked twice or
		// not at all.
		return Native.Calls.Count(c => c == "TrackPageView " + page);
	}

	static string[] GPCalls()
	{
		// Method names are kept in call order, so a test can compare a whole sequence such as
		// isSignedIn, isSignedIn, login.
		return AndroidJavaObject.Calls.Where(c => c.ClassName == GP).Select(c => c.Method).ToArray();
	}

	[Fact]
	public void AppStartCountsAnInterruptedVersusOnceTracksTheLaunchAndOpensTheMenu()
	{
		Scene.Frame();
		Assert.Equal(1, Tracked("/launchCount/1"));
		// A versus game is flagged as running when the app stops. After the restart it must count
		// as a loss and a battle (0 to 1 each) and clear the streak (4 to 0), while the 6 wins
		// stay.
		CustomSaveData.save_field.nowVersusFlag = true;
		CustomSaveData.save_field.nowConsecutiveCount = 4;
		CustomSaveData.save_field.totalWinCount = 6;
		CustomSaveData.Save();
		// Clearing the link fields shows that the launch sets them again.
		Facebook.LinkName = Facebook.LinkURL = null;

		Restart();
		CustomSaveData.SaveField save = CustomSaveData.save_field;
		Assert.Equal(6, save.totalWinCount);
		Assert.False(save.nowVersusFlag);
		Assert.Equal(0, save.nowConsecutiveCount);
		Assert.Equal(1, save.totalLoseCount);
		Assert.Equal(1, save.totalBattleCount);
		Assert.Equal(1, Tracked("/launchCount/2"));
		Assert.Equal(3, PlayerPrefs.GetInt("LaunchCount"));
		Assert.Equal("Ball Ring", Facebook.LinkName);
		Assert.Equal("https://example.com/ballring", Facebook.LinkURL);
		Assert.Same(GameObject.Find("UI Root (2D) Portrait").GetComponent<UIManager>(), App.UI);
		Assert.Equal(9, Get<Dictionary<ApplicationManager.STATE, State<ApplicationManager>>>(App.State, "m_States").Count);
		Assert.Equal(ApplicationManager.STATE.MENU, App.State.CurrentStateNo);
		Assert.True(App.UI.Menu.IsOpen);
		Assert.True(Source("MENU").isPlaying);

		// Reading the save back from disk shows the loss was written, not only set in memory.
		CustomSaveData.SaveField saved = SaveData.Load<CustomSaveData.SaveField>();
		Assert.False(saved.nowVersusFlag);
		Assert.Equal(1, saved.totalLoseCount);
		Assert.Empty(Errors);
	}

	[Fact]
	public void EscapePausesResumeGoesOnAndRetryStartsAFreshGameCountingTheRetry()
	{
		StartSingleGame();
		Circle first = Get<Circle>(GameState, "circle");
		Frames(30);
		// KeyUp counts for the next Step only, so a single frame must be enough for Escape to open
		// the pause menu.
		StandInHost.KeyUp(KeyCode.Escape);
		Scene.Frame();
		Assert.True(App.UI.PauseMenu.IsOpen);
		float paused = Get<float>(GameState, "elapsedTime");
		// Thirty frames while paused must leave the game clock exactly where it stopped.
		Frames(30);
		Assert.Equal(paused, Get<float>(GameState, "elapsedTime"));

		// The pause menu's buttons, as the scene has them.
		Scene.Resume();
		Assert.False(App.UI.PauseMenu.IsOpen);
		Frames(30);
		Assert.True(Get<float>(GameState, "elapsedTime") > paused + 0.4f);

		StandInHost.KeyUp(KeyCode.Escape);
		Scene.Frame();
		Scene.Retry();
		Assert.False(App.UI.PauseMenu.IsOpen);
		// The retry is done only once a new Circle has replaced the first one. After that, the
		// first compares equal to null, as a destroyed engine object does.
		Assert.True(RunUntil(() => Get<Circle>(GameState, "circle") != null && Get<Circle>(GameState, "circle") != first, 5f));
		Assert.True(Get<float>(GameState, "elapsedTime") < 0.1f);
		Assert.True(first == null);

		// Putting the clock 0.05 s short of the limit ends the game within a few frames, so the
		// result state and the retry page view can be checked.
		Set(GameState, "elapsedTime", GameParams.battleTimeMax - 0.05f);
		Assert.True(RunUntil(() => App.State.CurrentStateNo == ApplicationManager.STATE.RESULT, 5f));
		Assert.Equal(1, Tracked("/retryCount/1"));
		Assert.Empty(Errors);
	}

	[Fact]
	public void RetryStartsFromANewRingOfTheFirstStep()
	{
		StartSingleGame();
		Circle first = Get<Circle>(GameState, "circle");
		// As after an all-clear: the last ring requested is step 1's, of 10 balls.
		BallGenerator.RequestNewCircleData(1);

		// Sending the fade-out message directly starts the retry without going through the pause
		// menu.
		App.GameControl.SendMessage("OnCompleteRetryFadeOut");
		Circle circle = null;
		Assert.True(RunUntil(() => (circle = Get<Circle>(GameState, "circle")) != null && circle != first && circle.balls.Count > 0, 3f));
		// Eight balls, not the ten of the step-1 request, show that a retry ignores the last
		// request and starts again from the first step.
		Assert.Equal(8, circle.balls.Count);
		Assert.Empty(Errors);
	}

	/// <summary>
	/// Counts the OnRequestCreateMyHighScore messages that reach the game controller's object.
	/// </summary>
	class HighScoreProbe : MonoBehaviour
	{
		public int asked;
		void OnRequestCreateMyHighScore() { asked++; }
	}

	[Fact]
	public void EachStateOpensItsScreenAndClosesItOnExit()
	{
		Scene.Frame();
		HighScoreProbe probe = App.GameControl.gameObject.AddComponent<HighScoreProbe>();
		UIManager ui = App.UI;
		var screens = new (ApplicationManager.STATE, UIScreen)[] {
			(ApplicationManager.STATE.MODESELECT, ui.ModeSelect), (ApplicationManager.STATE.RANKING, ui.Ranking),
			(ApplicationManager.STATE.RESULT, ui.ResultClear), (ApplicationManager.STATE.MULTISTART, ui.MultiStart),
			(ApplicationManager.STATE.MENU, ui.Menu) };
		// The walk starts from the menu, which is open after the first frame. Each change must
		// open its own screen and close the screen before it.
		UIScreen previous = ui.Menu;
		foreach (var (state, screen) in screens)
		{
			App.State.Change(state);
			Assert.True(screen.IsOpen, state.ToString());
			Assert.False(previous.IsOpen, state.ToString());
			previous = screen;
			Scene.Frame();
		}
		// Exactly one high-score request over the whole walk, not one per state.
		Assert.Equal(1, probe.asked);
		// The result screen shows 0 because no game was played in this test.
		Assert.Equal(0, ((UIResult)ui.ResultClear).Score);
		Assert.Empty(Errors);
	}

	[Fact]
	public void RateAndRankComeFromTheWinsAndLosses()
	{
		Scene.Frame();
		CustomSaveData.save_field.totalWinCount = 40;
		CustomSaveData.save_field.totalLoseCount = 10;
		// The rate is kept in tenths: 15090 is shown as "1509.0".
		Assert.Equal(15090, App.GetRate());
		Assert.Equal("1509.0", App.GetRateString());
		// The class name changes at 10 and at 200. The pairs 9/10 and 199/200 fall on either side
		// of those boundaries.
		Assert.Equal("見習い", App.GameControl.GetClassList(9));
		Assert.Equal("初級者", App.GameControl.GetClassList(10));
		Assert.Equal("上級者", App.GameControl.GetClassList(199));
		Assert.Equal("名人", App.GameControl.GetClassList(200));
	}

	[Fact]
	public void ShareHooksBuildTheTextsAndTheWinTextNeedsTwoStraightWins()
	{
		Scene.Frame();
		GameController game = App.GameControl;
		var result = new Dictionary<string, string>();
		const string Url = "https://example.com/ballring";
		const string Common = "Ball Ringで遊んでいます！ ", Win = "Ball Ringの対戦で連勝中！ ", Lose = "Ball Ringで対戦しました！ ";

		// Without a result, every hook uses the common text. Twitter appends the tag on a new
		// line, and the Facebook description has no URL.
		game.SendMessage("OnRequestCreateTwitterMessage");
		Assert.Equal(Common + Url + "\n#BallRing", game.TwitterMessage);
		game.SendMessage("OnRequestCreateGooglePlusMessage");
		Assert.Equal(Common + Url, game.GooglePlusMessage);
		game.SendMessage("OnRequestCreateResultLineMessage", result);
		Assert.Equal(Common + Url, game.LineMessage);
		game.SendMessage("OnRequestCreateFacebookInfo");
		Assert.Equal(Common, Facebook.Description);

		// One straight win gives the versus text, two the winning-streak text.
		foreach (var (streak, text) in new[] { (1, Lose), (2, Win) })
		{
			CustomSaveData.save_field.nowConsecutiveCount = streak;
			// Hooks with and without a result dictionary both read the streak, so
			// OnRequestCreateLineMessage switches its text here as well.
			game.SendMessage("OnRequestCreateResultTwitterMessage", result);
			Assert.Equal(text + Url + "\n#BallRing", game.TwitterMessage);
			game.SendMessage("OnRequestCreateLineMessage");
			Assert.Equal(text + Url, game.LineMessage);
			game.SendMessage("OnRequestCreateResultGooglePlusMessage", result);
			Assert.Equal(text + Url, game.GooglePlusMessage);
			game.SendMessage("OnRequestCreateResultFacebookInfo", result);
			Assert.Equal(text, Facebook.Description);
		}
		Assert.Empty(Errors);
	}

	[Fact]
	public void RankingDataIsDecodedByTheRankingKind()
	{
		Scene.Frame();
		CustomSaveData.save_field.totalWinCount = 12;
		GameControllerBase game = App.GameControl;
		GameController.RankingKind = AppStateRanking.KIND.WIN;
		// WIN ignores the number passed in and shows the saved win total (12). SCORE and
		// CONSECUTIVE show the number itself, and NUM gives "0".
		Assert.Equal("12", game.DecodeRankingData(345));
		GameController.RankingKind = AppStateRanking.KIND.SCORE;
		Assert.Equal("345", game.DecodeRankingData(345));
		GameController.RankingKind = AppStateRanking.KIND.CONSECUTIVE;
		Assert.Equal("7", game.DecodeRankingData(7));
		GameController.RankingKind = AppStateRanking.KIND.NUM;
		Assert.Equal("0", game.DecodeRankingData(7));
	}

	[Fact]
	public void ReviewOpensOnceAndTheFlagSurvivesARestart()
	{
		Scene.Frame();
		App.GoReview();
		// The second call in the same run makes no native call. After the restart, the flag read
		// back from the save still blocks the call.
		App.GoReview();
		Assert.Single(Native.Calls, "goReview");
		Restart();
		Assert.True(CustomSaveData.save_field.reviewFlag);
		App.GoReview();
		Assert.Single(Native.Calls, "goReview");
	}

	[Fact]
	public void WebViewLoadsTheUrlWithItsVisibilityAndTheClickScript()
	{
		Scene.Frame();
		var messages = new List<string>();
		// The third argument makes the view visible. On Android the page gets one script carrying
		// the click hook, and a "clicked" message from the page reaches the callback.
		WebViewObject view = App.CreateWebView("https://example.com/news", messages.Add, true);
		Assert.Equal("https://example.com/news", view.Url);
		Assert.True(view.IsVisible);
		Assert.Contains("Unity.call('clicked')", Assert.Single(view.EvaluatedScripts));
		view.SendFromPage("clicked");
		Assert.Equal(new[] { "clicked" }, messages);

		// On iPhone, without the flag, the view stays hidden and gets two scripts, the first of
		// which defines window.Unity. A new GameObject is made rather than the first one being
		// reused.
		StandInHost.Platform = RuntimePlatform.IPhonePlayer;
		WebViewObject ios = App.CreateWebView("https://example.com/help", null);
		Assert.False(ios.IsVisible);
		Assert.Equal(2, ios.EvaluatedScripts.Count);
		Assert.Contains("window.Unity = {", ios.EvaluatedScripts[0]);
		Assert.NotSame(view.gameObject, ios.gameObject);
	}

	[Fact]
	public void GooglePlayGamesLogsInShowsAchievementsAfterSignInAndUnlocksTrackingOnce()
	{
		GooglePlayGameService gp = Singleton<GooglePlayGameService>.GetInstance();
		Assert.Empty(GPCalls());
		// Unlocking before sign-in only checks isSignedIn and sends nothing else.
		gp.UnlockAchievement("ACH1");
		Assert.Equal(new[] { "isSignedIn" }, GPCalls());

		// Asking for achievements while signed out checks again and then starts a login.
		gp.ShowAchievements();
		Assert.Equal(new[] { "isSignedIn", "isSignedIn", "login" }, GPCalls());
		AndroidJavaObject.SetAnswer(GP, "isSignedIn", true);
		gp.OnSignInSucceeded();
		Assert.Equal("showAchievements", GPCalls().Last());
		Assert.Equal(1, Tracked("/GP IN"));
		// A second sign-in success neither shows the achievements again nor tracks the sign-in
		// again.
		gp.OnSignInSucceeded();
		Assert.Single(GPCalls(), "showAchievements");

		// Both unlocks reach Java, but the achievement page is tracked only once.
		gp.UnlockAchievement("ACH1");
		gp.UnlockAchievement("ACH1");
		Assert.Equal(2, GPCalls().Count(m => m == "unlockAchievement"));
		Assert.Equal(1, Tracked("/Achieve/ACH1"));

		// After a restart the app logs in by itself. After a failed sign-in, the next restart
		// makes no Java call at all.
		Restart();
		Assert.Equal(new[] { "login" }, GPCalls());
		Singleton<GooglePlayGameService>.GetInstance().OnSignInFailed();
		Restart();
		Assert.Empty(GPCalls());
	}

	[Fact]
	public void SoundCrossFadesMenuToPlayingRaisesThePitchAtTheEndAndStopsWithAFade()
	{
		Scene.Frame();
		AudioSource bgm = Source("MENU");
		Assert.Equal(1f, bgm.volume);
		// The cross-fade takes the menu track to about half volume by 30 frames. By 70 frames the
		// PLAYING clip is in and rising, and by 130 it is at full volume and looping.
		Manager.StartSinglePlay();
		Frames(30);
		Assert.InRange(bgm.volume, 0.4f, 0.6f);
		Frames(40);
		Assert.Equal("PLAYING", bgm.clip.name);
		Assert.InRange(bgm.volume, 0.05f, 0.5f);
		Frames(60);
		Assert.Equal(1f, bgm.volume);
		Assert.True(bgm.isPlaying && bgm.loop);

		Assert.True(RunUntil(() => Get<Circle>(GameState, "circle") != null, 3f));
		Frames(5);
		Assert.Equal(1f, bgm.pitch);
		// One second into the warning time, the pitch rises from 1 to 1.2.
		Set(GameState, "elapsedTime", GameParams.battleTimeMax - GameParams.warningTime + 1f);
		Frames(10);
		Assert.Equal(1.2f, bgm.pitch, 3);

		Assert.True(RunUntil(() => App.State.CurrentStateNo == ApplicationManager.STATE.RESULT, 15f));
		// FINISH plays once as a one-shot. The music then fades, and its source is destroyed along
		// with the FINISH source.
		Assert.Equal(1, Source("FINISH").oneShotCount);
		Frames(3);
		Assert.InRange(bgm.volume, 0.1f, 0.99f);
		Frames(30);
		Assert.False(bgm.isPlaying);
		// This null check relies on the engine's equality for destroyed objects, not on a
		// reference check.
		Assert.True(bgm == null);
		Assert.Null(Source("FINISH"));
		Assert.Empty(Errors);
	}

	[Fact]
	public void SaveDataFieldsComeBackAfterARestart()
	{
		Scene.Frame();
		CustomSaveData.SaveField save = CustomSaveData.save_field;
		save.tutorialSingle = save.tutorialMulti = true;
		save.totalBattleCount = 9; save.totalWinCount = 5; save.totalLoseCount = 4; save.totalBurstCount = 2;
		save.localWinCount = 3; save.nowConsecutiveCount = 2; save.maxConsecutiveCount = 3; save.tipsIndex = 7;
		save.macaroonCostume = MacaroonController.COSTUME.NORMAL_05;
		save.maxCostumeIndex = MacaroonController.COSTUME.NORMAL_09;
		Assert.True(CustomSaveData.Save());

		Restart();
		CustomSaveData.SaveField back = CustomSaveData.save_field;
		// The restart made a new SaveField object, so equal values can only have come from the
		// loaded data.
		Assert.NotSame(save, back);
		Assert.Equal((true, true, 9, 5, 4, 2, 3, 2, 3, 7), (back.tutorialSingle, back.tutorialMulti, back.totalBattleCount,
			back.totalWinCount, back.totalLoseCount, back.totalBurstCount, back.localWinCount, back.nowConsecutiveCount,
			back.maxConsecutiveCount, back.tipsIndex));
		Assert.Equal(MacaroonController.COSTUME.NORMAL_05, back.macaroonCostume);
		Assert.Equal(MacaroonController.COSTUME.NORMAL_09, back.maxCostumeIndex);
		Assert.Empty(Errors);
	}

	[Fact]
	public void QuitCommitsAndGoingToTheBackgroundTracksThePlayCount()
	{
		StartSingleGame();
		// A pause during the first game tracks /playCount/0. After one finished game it tracks
		// /playCount/1, and a second pause in that same game tracks /playCount/0 again.
		StandInHost.SendApplicationPause(true);
		Assert.Equal(1, Tracked("/playCount/0"));
		Set(GameState, "elapsedTime", GameParams.battleTimeMax - 0.05f);
		Assert.True(RunUntil(() => App.State.CurrentStateNo == ApplicationManager.STATE.RESULT, 5f));
		Manager.StartSinglePlay();
		Assert.True(RunUntil(() => Get<Circle>(GameState, "circle") != null, 3f));
		StandInHost.SendApplicationPause(true);
		Assert.Equal(1, Tracked("/playCount/1"));
		StandInHost.SendApplicationPause(true);
		Assert.Equal(2, Tracked("/playCount/0"));

		StandInHost.SendApplicationQuit();
		// Quitting must end with ProcessKillCommit as the last native call.
		Assert.Equal("ProcessKillCommit", Native.Calls.Last());
	}

	[Fact]
	public void ChainAndAllClearShowTheComboCounterTheBonusPopupAndTheSmileThenTheNextRing()
	{
		StartSingleGame();
		Circle circle = Get<Circle>(GameState, "circle");
		Assert.True(RunUntil(() => !circle.isAnimationPlaying, 2f));
		// There is one id per ball of the eight-ball first ring. Erasing from the first ball
		// clears the whole ring, and the score asserted below adds 100, 300 and AllDeleteBonus.
		int[] ids = { 6, 1, 0, 0, 0, 1, 1, 6 };
		int n = 0;
		foreach (Ball ball in circle.balls)
		{
			ball.Init(ids[n++], Constants.ballSpriteNames[0]);
		}
		circle.EraseBalls(0, false);
		Assert.True(RunUntil(() => Object.FindObjectOfType(typeof(ComboCountText2)) != null, 2f));
		Assert.True(RunUntil(() => circle.balls.Count == 0, 2f));
		Scene.Frame();
		Assert.Equal(100 + 300 + GameParams.AllDeleteBonus, BattleManager.GetInstance().playerScore);
		Assert.True(GameUI.GetInstance().PlayerMacaroonControl.animation.IsPlaying("smile"));
		Assert.NotNull(Get<GameObject>(GameUI.GetInstance(), "m_ClearBonusEffect"));
		exSpriteFont bonus = Get<exSpriteFont>(GameUI.GetInstance(), "m_GetScoreEffect");
		// The popup text is set at once, but the popup object turns active only later, within 15
		// frames.
		Assert.Equal("+1000", bonus.text);
		Assert.False(bonus.gameObject.activeSelf);
		Frames(15);
		Assert.True(bonus.gameObject.activeSelf);
		// The all-clear effect plays for its 0.5 s before it is removed.
		Assert.NotEmpty((AutoRemover[])Object.FindObjectsOfType(typeof(AutoRemover)));
		// The next ring then arrives with ten balls, and the clear effect is removed.
		Assert.True(RunUntil(() => circle.balls.Count == 10, 2f));
		Assert.True(RunUntil(() => Get<GameObject>(GameUI.GetInstance(), "m_ClearBonusEffect") == null, 3f));
		Assert.Empty(Errors);
	}

	[Fact]
	public void BlastBallHaloWarningFramesClockCloudsAndDropLineFollowThePlay()
	{
		StartSingleGame();
		GameUI ui = GameUI.GetInstance();
		Assert.False(ui.HaloIsActive());
		// A blast ball as the current ball lights the halo; giving that ball a plain id turns the
		// halo off on the next frame.
		Get<Shooter>(GameState, "shooter").MakeBlastBall(3);
		Scene.Frame();
		Assert.True(ui.HaloIsActive());
		Get<Ball>(GameState, "currentBall").Init(0, Constants.ballSpriteNames[0]);
		Scene.Frame();
		Assert.False(ui.HaloIsActive());

		Circle circle = Get<Circle>(GameState, "circle");
		LineRenderer line = Object.FindObjectOfType(typeof(DropLine)) is DropLine drop ? drop.GetComponent<LineRenderer>() : null;
		Assert.True(line.enabled && circle.ghostBall.gameObject.activeInHierarchy);
		Transform cloud = GameObject.Find("BackGroundUI/Layer_Sky/Cloud00").transform;
		float cloudX = cloud.position.x;
		exSprite frame = ui.WarningFrameUp.GetComponent<exSprite>();
		Color calm = frame.color;
		// At half the battle time the warning frame keeps its calm colour, the clouds have moved
		// left, and the clock spear points near 180 degrees (178 to 179.5).
		Set(GameState, "elapsedTime", GameParams.battleTimeMax / 2);
		Frames(10);
		Assert.Equal(calm, frame.color);
		Assert.True(cloud.position.x < cloudX);
		Assert.InRange(GameObject.Find("GameUI/TimeClock/Spear").transform.rotation.eulerAngles.z, 178f, 179.5f);
		// Half a second into the warning time, the frame colour changes.
		Set(GameState, "elapsedTime", GameParams.battleTimeMax - GameParams.warningTime + 0.5f);
		Frames(10);
		Assert.NotEqual(calm, frame.color);
		Assert.Empty(Errors);
	}
}
