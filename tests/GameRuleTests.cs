using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on: scoring, warnings and burst, turning, rate and class, sound states,
// GUI buttons.
public class GameRuleTests : GameTest
{
	Circle circle;

	/// <summary>
	/// Fetches the private ring by reflection; every test must call this before using circle.
	/// </summary>
	void StartGame()
	{
		StartSingleGame();
		circle = Get<Circle>(GameState, "circle");
	}

	// Replaces the ring with count balls of colours 0-4 in turn (no runs), as GenerateCircle does.
	void Ring(int count)
	{
		foreach (Ball ball in circle.balls)
		{
			Object.Destroy(ball.gameObject);
		}
		// The old balls are destroyed before InitCircle gets the new set.
		circle.InitCircle(Enumerable.Range(0, count).Select(i => BallGenerator.GenerateBall(i % 5, BallGenerator.OWNER.PLAYER)).ToArray());
	}

	/// <summary>
	/// Gives the first ids.Length balls those ids, removes them at the given chain and returns only
	/// the score gained, so earlier removals in the same test do not matter. The ring must hold at
	/// least ids.Length balls.
	/// </summary>
	int ScoreOf(int chain, bool byItem, params int[] ids)
	{
		Ball[] balls = circle.balls.Take(ids.Length).ToArray();
		for (int i = 0; i < ids.Length; i++)
		{
			balls[i].id = ids[i];
		}
		int before = BattleManager.GetInstance().playerScore;
		Call(GameState, "OnRemove", ids.Length, balls, Vector3.zero, new Vector3[ids.Length], chain, byItem);
		return BattleManager.GetInstance().playerScore - before;
	}

	[Fact]
	public void RemovalsScoreByChainWithTheFourOrMoreRateOverridingTheDiamondRate()
	{
		StartGame();
		// Three plain balls score 100 at chain 1, 200 at chain 2, 300 at chain 3 and still 300 at
		// chain 6, so the chain factor stops rising at 3.
		Assert.Equal(100, ScoreOf(1, false, 0, 0, 0));
		Assert.Equal(200, ScoreOf(2, false, 0, 0, 0));
		Assert.Equal(300, ScoreOf(3, false, 0, 0, 0));
		Assert.Equal(300, ScoreOf(6, false, 0, 0, 0));
		// Four balls at chain 1 score 150, 1.5 times the three-ball score.
		Assert.Equal(150, ScoreOf(1, false, 0, 0, 0, 0));
		// These ids double the three-ball score to 200.
		Assert.Equal(200, ScoreOf(1, false, 1, 7, 2));
		// Four such balls at chain 2 score 300, which is 200 × 1.5. The four-or-more rate replaces
		// the doubling rather than adding to it.
		Assert.Equal(300, ScoreOf(2, false, 1, 7, 2, 6));
		// Removing two balls by item at chain 1 scores 100.
		Assert.Equal(100, ScoreOf(1, true, 3, 3));
		Assert.Empty(Errors);
	}

	[Fact]
	public void TheRingWarnsAt21And23AndBurstsAt25EndingTheSingleGame()
	{
		StartGame();
		// Each ring size gets one frame to update its warning: 0 at 20 balls, 1 from 21 and 2 from
		// 23.
		int[] warnings = new[] { 20, 21, 22, 23, 24 }.Select(n => { Ring(n); Scene.Frame(); return circle.warning; }).ToArray();
		Assert.Equal(new[] { 0, 1, 1, 2, 2 }, warnings);
		// Once the animation ends, a ring of 24 keeps every ball, so there is no burst below 25.
		Assert.True(RunUntil(() => !circle.isAnimationPlaying, 2f));
		Frames(2);
		Assert.Equal(24, circle.balls.Count);

		// At 25 balls the ring empties within two seconds, sets the burst flag, shows the effect
		// and moves the single game on to the result.
		Ring(25);
		Scene.Frame();
		Assert.Equal(25, circle.balls.Count);
		Assert.True(RunUntil(() => circle.balls.Count == 0, 2f));
		Frames(2);
		Assert.True(GameController.PlayerBurstFlag);
		Assert.NotNull(Get<GameObject>(GameUI.GetInstance(), "m_BurstEffect"));
		Assert.True(RunUntil(() => App.State.CurrentStateNo == ApplicationManager.STATE.RESULT, 3f));
		Assert.Empty(Errors);
	}

	[Fact]
	public void TurningIsFasterWithFewerBallsWithinItsBoundsAndInertiaDecays()
	{
		StartGame();
		// The pointer has moved 10 degrees about the y axis from its start.
		Vector3 from = new Vector3(0, 0, 100), to = Quaternion.Euler(0, 10, 0) * from;
		float Degrees(int balls, Vector3 current) { Ring(balls); return (float)Call(GameState, "CalculateRotateDegree", current, from); }
		// The same 10-degree drag turns the ring 23 degrees with 8 balls, 15 with 24 and 100 with
		// one.
		Assert.Equal(23f, Degrees(8, to), 2);
		Assert.Equal(15f, Degrees(24, to), 2);
		Assert.Equal(100f, Degrees(1, to), 2);
		// A move from (0, 0, 100) to (30, 0, 10) turns nothing.
		Assert.Equal(0f, Degrees(8, new Vector3(30, 0, 10)));

		// One fixed step scales inertia by 0.935 (25 → 23.375) and adds the scaled value, not the
		// old one, to the rotation.
		Set(GameState, "rotateInertia", 25f);
		float rotation = Get<float>(GameState, "currentRotation");
		Call(GameState, "FixedUpdate");
		Assert.Equal(23.375f, Get<float>(GameState, "rotateInertia"), 3);
		Assert.Equal(rotation + 23.375f, Get<float>(GameState, "currentRotation"), 3);
		// An inertia of 0.4 would decay to 0.374; it is dropped to 0 instead, and the rotation
		// does not move.
		Set(GameState, "rotateInertia", 0.4f);
		Call(GameState, "FixedUpdate");
		Assert.Equal(0f, Get<float>(GameState, "rotateInertia"));
		Assert.Equal(rotation + 23.375f, Get<float>(GameState, "currentRotation"), 3);

		// A half turn round (320, 488) leaves inertia of magnitude exactly 25 and drops no ball.
		Ring(8);
		Drag(new Vector2(420, 488), new Vector2(320, 588), new Vector2(220, 488));
		Assert.Equal(25f, Mathf.Abs(Get<float>(GameState, "rotateInertia")));
		Assert.Equal(8, circle.balls.Count);
	}

	[Fact]
	public void AShortFlickEitherWayTurnsTheRingAndDropsNothing()
	{
		StartGame();
		foreach (float way in new[] { 1f, -1f })
		{
			Ring(8);
			// Cleared so that the check measures only this flick.
			Set(GameState, "rotateInertia", 0f);
			// 60 px in 4 frames along the ring, 100 px from its centre.
			Drag(Enumerable.Range(0, 4).Select(i => new Vector2(320 + 100 * Mathf.Cos(way * i * 0.2f), 488 + 100 * Mathf.Sin(way * i * 0.2f))).ToArray());
			// Either direction must leave at least 3 of inertia, whatever its sign.
			Assert.True(Mathf.Abs(Get<float>(GameState, "rotateInertia")) >= 3f);
			Frames(10);
			Assert.Equal(8, circle.balls.Count);
		}
	}

	[Fact]
	public void TheRivalsShotEasesInCubically()
	{
		StartGame();
		BattleManager.GetInstance().blockManager.ReceiveOjama(1);
		AttackChoco shot = BattleManager.GetInstance().blockManager.attackRivalChoco;
		// 45 frames are taken as half of the 1.5 s flight, and the check allows 5 units of drift.
		Frames(45);
		// Half of its 1.5 s flight: an ease-in cubic is at 0.5³ of the path.
		Vector3 expected = Common.Bezier(Get<Vector3[]>(shot, "m_MovePosition"), 0.125f);
		Assert.True((shot.transform.position - expected).magnitude < 5f);
	}

	[Fact]
	public void RateIsClampedAndFormattedWithOneDecimal()
	{
		// 20000 wins clamp the rate to 50000, and 5001 losses with no wins clamp it to 0.
		CustomSaveData.save_field.totalWinCount = 20000;
		Assert.Equal(50000, App.GetRate());
		CustomSaveData.save_field.totalWinCount = 0;
		CustomSaveData.save_field.totalLoseCount = 5001;
		Assert.Equal(0, App.GetRate());
		// Rates are shown in tenths: 0 as "0.0", 7 as "0.7" and 12 as "1.2".
		Assert.Equal("0.0", App.GetRateString());
		Assert.Equal("0.7", App.GetRateString(7));
		Assert.Equal("1.2", App.GetRateString(12));
	}

	[Fact]
	public void ClassFallsBackToTheLastIndexWhenNoClassIsReached()
	{
		Scene.Frame();
		// No class is reached at -1, so the last entry of the list comes back.
		Assert.Equal("名人", App.GameControl.GetClassList(-1));
	}

	/// <summary>
	/// Plays a 0.5 s clip at volume 1 on the kind's own audio source; Init must succeed first.
	/// </summary>
	static SoundObject Sound(LightSoundManager.SOUND_KIND kind, string key, float fade, bool loop)
	{
		var sound = new SoundObject();
		Assert.True(sound.Init(App.Sound.GetAudioSource(kind)));
		sound.Play(kind, key, AudioClip.Create(key, 0.5f), fade, 1f, loop);
		return sound;
	}

	static void Run(SoundObject sound, int frames)
	{
		// Nothing else updates a SoundObject here, so each frame is followed by one Update call.
		for (int i = 0; i < frames; i++)
		{
			Scene.Frame();
			sound.Update();
		}
	}

	static SoundObject.STATE StateOf(SoundObject sound) { return Get<SoundObject.STATE>(sound, "m_State"); }

	[Fact]
	public void SoundObjectsFadeCrossFadeEndAndKeepTheirStateOverAPause()
	{
		Scene.Frame();
		SoundObject bgm = Sound(LightSoundManager.SOUND_KIND.BGM_00, "A", 0.5f, true);
		// A fade-in starts from silence.
		Assert.Equal(0f, bgm.GetVolume());
		// 15 frames are half of the 0.5 s fade, hence a volume of 0.5.
		Run(bgm, 15);
		Assert.Equal(0.5f, bgm.GetVolume(), 2);
		bgm.Pause(true);
		Assert.Equal(SoundObject.STATE.PAUSE, StateOf(bgm));
		// While paused, the volume holds.
		Run(bgm, 15);
		Assert.Equal(0.5f, bgm.GetVolume(), 2);
		// Resuming goes back to the fade-in, and 16 frames finish the remaining half with one
		// frame to spare.
		bgm.Pause(false);
		Assert.Equal(SoundObject.STATE.FADE_IN, StateOf(bgm));
		Run(bgm, 16);
		Assert.Equal(SoundObject.STATE.PLAY, StateOf(bgm));
		Assert.Equal(1f, bgm.GetVolume());

		// Pitch is clamped to ±3, and SetPitch reports true while a clip plays.
		Assert.True(bgm.SetPitch(5f));
		Assert.Equal(3f, Get<float>(bgm, "m_Pitch"));
		bgm.SetPitch(-5f);
		Assert.Equal(-3f, Get<float>(bgm, "m_Pitch"));
		bgm.SetPitch(1f);

		// In a cross-fade the old clip fades out over 0.5 s, and then B fades in.
		Assert.True(bgm.Fade2BGM("B", AudioClip.Create("B", 30f), 0.5f, 1f, LightSoundManager.SOUND_KIND.BGM_00));
		Run(bgm, 15);
		Assert.Equal(SoundObject.STATE.FADE2_OUT, StateOf(bgm));
		Assert.Equal(0.5f, bgm.GetVolume(), 2);
		Run(bgm, 16);
		Assert.Equal(SoundObject.STATE.FADE_IN, StateOf(bgm));
		Assert.True(bgm.IsSoundName("B"));
		// Stop names a kind; a different kind is refused and the fade carries on.
		Assert.False(bgm.Stop(LightSoundManager.SOUND_KIND.MAX_BGM_NUM, 0.2f));
		Assert.True(bgm.Stop(LightSoundManager.SOUND_KIND.BGM_00, 0.2f));
		Assert.Equal(SoundObject.STATE.FADE_OUT, StateOf(bgm));
		// The 0.2 s stop fade ends within 13 frames. The object is then ready and refuses pitch
		// changes.
		Run(bgm, 13);
		Assert.True(bgm.IsReady());
		Assert.False(bgm.SetPitch(2f));

		// A BGM cross-fade asked of an unused object starts the clip with a fade-in.
		SoundObject fresh = new SoundObject();
		Assert.True(fresh.Fade2BGM("C", AudioClip.Create("C", 30f), 0.5f, 1f, LightSoundManager.SOUND_KIND.BGM_00));
		Run(fresh, 1);
		Assert.Equal(SoundObject.STATE.FADE_IN, StateOf(fresh));

		// A one-shot's source never reports playing; over a pause it still plays on and ends.
		SoundObject se = Sound(LightSoundManager.SOUND_KIND.MAX_BGM_NUM, "S", 0f, false);
		// The 0.5 s one-shot is still playing after 29 frames and has ended by frame 31, when its
		// handle is back to 0.
		Run(se, 10);
		se.Pause(true);
		se.Pause(false);
		Run(se, 19);
		Assert.Equal(SoundObject.STATE.PLAY, StateOf(se));
		Run(se, 2);
		Assert.True(se.IsReady());
		Assert.Equal(0, se.GetHandle());
	}

	class Panel : EX2D_GUIController
	{
		public readonly List<string> pressed = new List<string>();
		/// <summary>
		/// Records every press the controller itself receives.
		/// </summary>
		public override void OnButtonPressed(EX2D_Button button) { pressed.Add(button.name); }
	}

	class Receiver : MonoBehaviour
	{
		public readonly List<string> got = new List<string>();
		/// <summary>
		/// Target of the Share button's MethodToInvoke; the controller never sees that press.
		/// </summary>
		void OnShare(EX2D_Button button) { got.Add(button.name); }
	}

	static EX2D_Button Button(string name, GameObject callback, string method, float x)
	{
		GameObject go = new GameObject(name);
		// The panel's mask is copied from GameUI and taken here to include layer 8. A button moved
		// to layer 0 is never pressed.
		go.layer = 8;
		go.transform.position = new Vector3(x, 0, 0);
		go.AddComponent<BoxCollider>().size = new Vector3(100, 100, 10);
		EX2D_Button button = go.AddComponent<EX2D_Button>();
		button.CallBackClass = callback;
		button.MethodToInvoke = method;
		return button;
	}

	static void Press(float x, float upX)
	{
		// The touch begins and ends at y = 568 and x = 320 plus the given offset. The button
		// positions assume screen x 320 is world x 0, at one unit per pixel.
		Scene.Frame(new Touch(0, new Vector2(320 + x, 568), Vector2.zero, TouchPhase.Began));
		Scene.Frame(new Touch(0, new Vector2(320 + upX, 568), Vector2.zero, TouchPhase.Ended));
	}

	[Fact]
	public void GuiButtonsDispatchToTheControllerOrTheNamedMessageAndEscapePressesBack()
	{
		Scene.Frame();
		GameUI gameUI = GameUI.GetInstance();
		Panel panel = new GameObject("Panel").AddComponent<Panel>();
		panel.GUICamera = gameUI.GUICamera;
		panel.GUILayerMask = gameUI.GUILayerMask;
		panel.BackKeyEnabled = true;
		Receiver receiver = panel.gameObject.AddComponent<Receiver>();
		Button("OK", panel.gameObject, string.Empty, 0);
		Button("Share", panel.gameObject, "OnShare", 200);
		Button("Hidden", panel.gameObject, string.Empty, -200).gameObject.layer = 0;
		panel.Open("None");
		Assert.Equal(EX2D_GUIController.State.Opened, panel.GetState());
		Scene.Frame();

		// OK and Share each get a full press. A press that starts on OK and ends on Share fires
		// nothing, and neither does the hidden button. Escape reaches the controller as
		// "ButtonBack" because BackKeyEnabled is set.
		Press(0, 0);
		Press(200, 200);
		Press(0, 200);
		Press(-200, -200);
		StandInHost.KeyUp(KeyCode.Escape);
		Scene.Frame();
		Assert.Equal(new[] { "OK", "ButtonBack" }, panel.pressed);
		Assert.Equal(new[] { "Share" }, receiver.got);

		// A sliding close turns input off at once, so the next press is ignored. The panel is only
		// Closed and inactive after OnClosed.
		panel.Close("Slide");
		Assert.False(panel.ControllerEnabled);
		Press(0, 0);
		panel.OnClosed();
		Assert.Equal(EX2D_GUIController.State.Closed, panel.GetState());
		Assert.False(panel.gameObject.activeSelf);
		// A sliding open stays Opening until OnOpened, while "None" closes at once.
		panel.Open("Slide");
		Assert.Equal(EX2D_GUIController.State.Opening, panel.GetState());
		panel.OnOpened();
		Assert.True(panel.ControllerEnabled);
		panel.Close("None");
		Assert.Equal(EX2D_GUIController.State.Closed, panel.GetState());
		Assert.False(panel.gameObject.activeSelf);
		Assert.Equal(2, panel.pressed.Count);
		Assert.Empty(Errors);
	}
}
