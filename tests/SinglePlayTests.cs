using System.Linq;
using UnityEngine;
using Xunit;

public class SinglePlayTests : GameTest
{
	[Fact]
	public void SinglePlayDropsClearsAndEndsInResultWithTheScore()
	{
		StartSingleGame();
		Circle circle = Get<Circle>(GameState, "circle");
		int before = circle.balls.Count;
		Tap(320, 300);
		Assert.True(RunUntil(() => circle.balls.Count != before && !circle.isAnimationPlaying, 3f));
		Assert.True(RunUntil(() => App.State.CurrentStateNo == ApplicationManager.STATE.RESULT, GameParams.battleTimeMax + 5f));
		Assert.True(App.UI.ResultClear.IsOpen);
		Assert.Empty(Errors);
	}
}
