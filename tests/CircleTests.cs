using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The ring's rules, on the ring of a started single game with its contents replaced.
/// </summary>
public class CircleTests : GameTest
{
	class Removal
	{
		public int n, chain;
		public Ball[] balls;
		public bool byItem;
		public Vector3 center;
	}

	readonly List<Removal> removals = new List<Removal>();
	Circle circle;

	public CircleTests()
	{
		StartSingleGame();
		circle = Get<Circle>(GameState, "circle");
		Circle.OnRemoveDelegate game = circle.onRemoveDelegate;
		circle.onRemoveDelegate = (n, balls, center, positions, chain, byItem) => {
			removals.Add(new Removal { n = n, balls = balls, chain = chain, byItem = byItem, center = center });
			game(n, balls, center, positions, chain, byItem);
		};
	}

	static Ball[] Balls(params int[] ids)
	{
		return ids.Select(id => BallGenerator.GenerateBall(id, BallGenerator.OWNER.PLAYER)).ToArray();
	}

	// Replaces the ring's contents; returns the new balls in ring order.
	Ball[] Ring(params int[] ids)
	{
		return Ring(Balls(ids));
	}

	Ball[] Ring(Ball[] balls)
	{
		foreach (Ball old in circle.balls)
		{
			Object.Destroy(old.gameObject);
		}
		circle.InitCircle(balls);
		return balls;
	}

	static int[] Flagged(Ball[] balls)
	{
		return Enumerable.Range(0, balls.Length).Where(i => balls[i].removing).ToArray();
	}

	[Fact]
	public void RunsOfThreeOrMoreAreFlaggedAndReportedAsTheNextChainStep()
	{
		// A run of four, a run of two, and a run of three across the wrap-around (9, 10, 0).
		Ball[] ring = Ring(3, 0, 0, 0, 0, 1, 1, 2, 4, 3, 3);

		Assert.True(circle.EraseBalls(1, false));

		Assert.Equal(new[] { 0, 1, 2, 3, 4, 9, 10 }, Flagged(ring));
		Removal removal = Assert.Single(removals);
		Assert.Equal(7, removal.n);
		Assert.Equal(2, removal.chain);
		Assert.False(removal.byItem);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 9, 10 }, removal.balls.Select(b => System.Array.IndexOf(ring, b)).OrderBy(i => i));
		Assert.All(removal.balls, b => Assert.Equal(2, b.chainCount));

		// A run from the first ball that goes on from the last is reported once.
		removals.Clear();
		Ball[] wrapped = Ring(3, 3, 3, 0, 1, 3);
		Assert.True(circle.EraseBalls(0, false));
		Assert.Equal(new[] { 0, 1, 2, 5 }, Flagged(wrapped));
		Assert.Equal(4, Assert.Single(removals).n);

		removals.Clear();
		Ball[] two = Ring(0, 0);
		Assert.False(circle.EraseBalls(0, false));
		Assert.Empty(Flagged(two));
		Assert.Empty(removals);
		Assert.Empty(Errors);
	}

	[Fact]
	public void TheCentreOfAnEvenRunIsBetweenItsTwoMiddleBalls()
	{
		Ball[] ring = Ring(1, 0, 0, 0, 0, 2, 3, 4);
		circle.Reposition(0f);

		Assert.True(circle.EraseBalls(0, false));

		Vector3 middle = (ring[2].transform.position + ring[3].transform.position) / 2;
		Vector3 expected = circle.circleCamera.WorldToScreenPoint(middle);
		Assert.True((Assert.Single(removals).center - expected).magnitude < 0.01f);
	}

	[Fact]
	public void BlocksBesideARunAndTheBlastBallsNeighboursGoWithThem()
	{
		// Blocks (6) at both ends of the run of 0s go with it; the block between 1 and 2 stays; the
		// blast ball (7) takes 2 and 3 beside it.
		Ball[] ring = Ring(6, 0, 0, 0, 6, 1, 6, 2, 7, 3, 4, 1);

		Assert.True(circle.EraseBalls(0, false));

		Assert.Equal(new[] { 0, 1, 2, 3, 4, 7, 8, 9 }, Flagged(ring));
		Removal removal = Assert.Single(removals);
		Assert.Equal(8, removal.n);
		Assert.Equal(1, removal.chain);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 7, 8, 9 }, removal.balls.Select(b => System.Array.IndexOf(ring, b)).OrderBy(i => i));

		removals.Clear();
		Ball[] alone = Ring(7);
		Assert.True(circle.EraseBalls(0, false));
		Assert.Equal(new[] { 0 }, Flagged(alone));
		Assert.Equal(1, Assert.Single(removals).n);

		// With two balls its neighbour on both sides is one ball, reported once.
		removals.Clear();
		Ring(7, 0);
		Assert.True(circle.EraseBalls(0, false));
		Assert.Equal(2, Assert.Single(removals).n);
	}

	[Fact]
	public void RemoveIdClearsEveryBallOfThatIdAsAnItemClear()
	{
		Ball[] ring = Ring(0, 1, 0, 0, 2, 1, 0);

		circle.RemoveId(0);

		Assert.Equal(new[] { 0, 2, 3, 6 }, Flagged(ring));
		Removal removal = Assert.Single(removals);
		Assert.Equal(4, removal.n);
		Assert.Equal(1, removal.chain);
		Assert.True(removal.byItem);
		Assert.All(removal.balls, b => Assert.True(b.removeByItem && b.chainCount == 1 && b.id == 0));
	}

	[Fact]
	public void UpdateBallsChainsTheRunThatCloses()
	{
		// When the 0s go, the 1s on both sides meet and clear as the second step of the chain.
		Ball[] ring = Ring(2, 1, 0, 0, 0, 1, 1, 3, 4, 2, 3);
		circle.EraseBalls(0, false);
		Assert.Equal(new[] { 1 }, removals.Select(r => r.chain));

		Assert.True(RunUntil(() => removals.Count == 2, 2f));
		Assert.Equal(2, removals[1].chain);
		Assert.Equal(3, removals[1].n);
		Assert.All(removals[1].balls, b => Assert.Equal(1, b.id));
		Assert.True(ring.Skip(2).Take(3).All(b => !b && b.removed));

		Assert.True(RunUntil(() => !circle.isAnimationPlaying && circle.balls.Count == 5, 2f));
		Frames(30);
		Assert.Equal(new[] { 2, 3, 4, 2, 3 }, circle.GetBallIds());
		Assert.Equal(2, removals.Count);
		Assert.Empty(Errors);
	}

	[Fact]
	public void ADroppedBallGoesIntoTheGapUnderTheAimAtTheTop()
	{
		// Four balls of size 1 each take 90 degrees from the ring's rotation; the aim is at 270.
		// At rotation 10, ball 2 spans 190..280: the aim is past its centre, so the ball goes after it.
		circle.currentRotation = 10f;
		Ball[] ring = Ring(0, 1, 2, 3);
		Assert.Same(ring[2], circle.WillHitBall(Vector3.zero));
		Ball after = BallGenerator.GenerateBall(4, BallGenerator.OWNER.PLAYER);
		circle.AddBall(Vector3.zero, after, true);
		Assert.Equal(new[] { 0, 1, 2, 4, 3 }, circle.GetBallIds());
		Assert.Same(circle.transform, after.transform.parent);

		// At rotation 60, ball 2 spans 240..330: the aim is before its centre, so it goes before it.
		circle.currentRotation = 60f;
		ring = Ring(0, 1, 2, 3);
		Assert.Same(ring[2], circle.WillHitBall(Vector3.zero));
		circle.AddBall(Vector3.zero, BallGenerator.GenerateBall(4, BallGenerator.OWNER.PLAYER), true);
		Assert.Equal(new[] { 0, 1, 4, 2, 3 }, circle.GetBallIds());
	}

	[Fact]
	public void EachBallTakesAnArcOfItsSizeSquaredOnARadiusOfTheirSum()
	{
		Ball[] balls = Balls(0, 1, 2);
		balls[1].size = 2f;
		balls[2].size = 3f;
		circle.currentRotation = 0f;
		Ring(balls);
		circle.Reposition(0f);

		float radius = circle.CalculateRadius();
		Assert.Equal(14f / (2f * Mathf.PI), radius, 4);
		// Centres at half of each ball's share of 360 * size² / 14, turning clockwise.
		float[] centres = { 360f / 28f, 360f * (1f + 2f) / 14f, 360f * (5f + 4.5f) / 14f };
		for (int i = 0; i < 3; i++)
		{
			Vector3 p = balls[i].transform.localPosition;
			Assert.Equal(radius * circle.distance, (float)System.Math.Sqrt(p.x * p.x + p.y * p.y), 2);
			Assert.Equal(Utility.NormalizeDegree(-centres[i]), Utility.NormalizeDegree((float)(System.Math.Atan2(p.y, p.x) * 180 / System.Math.PI)), 1);
		}
	}

	[Fact]
	public void BurstEmptiesTheRingAndTheBallsFlyOff()
	{
		Ball[] ring = Ring(0, 1, 2, 3, 4);
		circle.Burst();
		Assert.Empty(circle.balls);
		Assert.True(RunUntil(() => ring.All(b => !b), 2f));
	}
}
