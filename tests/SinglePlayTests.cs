using System.Linq;
using UnityEngine;
using Xunit;

public class SinglePlayTests : GameTest
{
	[Fact]
	public void SinglePlayTurnsDropsClearsAndEndsInResultWithTheScore()
	{
		Scene.Frame();
		Manager.StartSinglePlay();
		// The ring is built after Ready/Go from the ids the game requested: set them so that a 0
		// dropped into any gap makes a run of three.
		BallGenerator.ball_data.ballIds = new[] { 0, 0, 1, 0, 0, 1, 0, 0, 1 };
		Assert.True(RunUntil(() => Get<Circle>(GameState, "circle") != null, 3f));
		Circle circle = Get<Circle>(GameState, "circle");
		Assert.True(RunUntil(() => !circle.isAnimationPlaying, 2f));

		// A quarter turn around the ring centre (320, 488), then the ring goes on turning.
		float before = Get<float>(GameState, "currentRotation");
		Drag(Enumerable.Range(0, 7).Select(i => new Vector2(320 + 100 * System.MathF.Cos(i * 0.26f), 488 + 100 * System.MathF.Sin(i * 0.26f))).ToArray());
		float released = Get<float>(GameState, "currentRotation");
		Assert.True(Mathf.Abs(released - before) > 90f);
		Frames(5);
		Assert.True(Mathf.Abs(Get<float>(GameState, "currentRotation") - released) > 20f);
		Assert.True(RunUntil(() => Get<float>(GameState, "rotateInertia") == 0, 3f));

		Get<Ball>(GameState, "currentBall").Init(0, Constants.ballSpriteNames[0]);
		Tap(320, 300);
		Assert.True(RunUntil(() => circle.balls.Count == 7 && !circle.isAnimationPlaying, 3f));
		Assert.Equal(GameParams.ScoreCombo1, BattleManager.GetInstance().playerScore);

		Assert.True(RunUntil(() => App.State.CurrentStateNo == ApplicationManager.STATE.RESULT, GameParams.battleTimeMax + 5f));
		Assert.True(App.UI.ResultClear.IsOpen);
		Assert.Equal(GameParams.ScoreCombo1, ((UIResult)App.UI.ResultClear).Score);
		Assert.Empty(Errors);
	}
}
