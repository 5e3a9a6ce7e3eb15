/*
 * EventArgs types for ball and circle events: a drop launching or hitting, an item appearing, a
 * circle being generated or snapped, and balls being added to or removed from a circle. Every
 * field is readonly and set only in the constructor. Several types carry no data and act purely as
 * markers that handlers tell apart by type.
 */
using System;

public class DropLaunchEventArgs : EventArgs
{
    public readonly bool IsItem;

    public DropLaunchEventArgs(bool isItem)
    {
        IsItem = isItem;
    }
}

public class DropHitEventArgs : EventArgs
{
    public readonly Ball HitBall;
    public readonly bool IsItem;

    public DropHitEventArgs(Ball hitBall)
    {
        HitBall = hitBall;
        // IsItem is read from the ball when the args are built, so later changes to the ball's
        // isItem don't affect it. A null hitBall makes this constructor throw.
        IsItem = hitBall.isItem;
    }
}

public class ItemAppearingEventArgs : EventArgs
{
    public ItemAppearingEventArgs()
    {

    }
}

public class ItemAppearedEventArgs : EventArgs
{
    public ItemAppearedEventArgs()
    {

    }
}

public class CircleGeneratedEventArgs : EventArgs
{
    public readonly int CurrentCircleStep;

    public CircleGeneratedEventArgs(int currentCircleStep)
    {
        CurrentCircleStep = currentCircleStep;
    }
}

public class CircleSnappedEventArgs : EventArgs
{
    public CircleSnappedEventArgs()
    {

    }
}

public class RemovedAllFromCircleEventArgs : EventArgs
{
    public readonly int CurrentCircleStep;
    public RemovedAllFromCircleEventArgs(int currentCircleStep)
    {
        CurrentCircleStep = currentCircleStep;
    }
}

public class RemovedFromCircleEventArgs : EventArgs
{
    public readonly Ball[] RemovedBalls;
    public readonly int ChainCount;
    public readonly UnityEngine.Vector3[] AllPositionsScreen;
    public readonly UnityEngine.Vector3 CenterPositionScreen;
    public readonly int GetScore;

    public RemovedFromCircleEventArgs(Ball[] removedBalls, int chainCount, UnityEngine.Vector3[] allPositionsScreen, UnityEngine.Vector3 centerPositionScreen, int getScore)
    {
        // The arrays are stored by reference, not copied, so handlers see any later changes the
        // sender makes to them.
        this.RemovedBalls = removedBalls;
        this.ChainCount = chainCount;
        this.AllPositionsScreen = allPositionsScreen;
        this.CenterPositionScreen = centerPositionScreen;
        this.GetScore = getScore;
    }

    public int RemovedCount
    {
        // RemovedCount reads the array length, so it throws if RemovedBalls was passed as null.
        get { return RemovedBalls.Length; }
    }
}

public class AddedToCircleEventArgs : EventArgs
{
    public readonly Circle circle;
    public readonly Ball addedBall;
    /// <summary>
    /// addedIndex is whatever index the raiser passes alongside the ball. These args store it
    /// without checking it.
    /// </summary>
    public readonly int addedIndex;

    public AddedToCircleEventArgs(Circle circle, Ball ball, int ballIndex)
    {
        this.circle = circle;
        this.addedBall = ball;
        this.addedIndex = ballIndex;
    }
}

public class ItemDropHitEventArgs : EventArgs
{
    public readonly Circle circle;
    public readonly Ball hitBall;
    public readonly int hitBallIndex;

    public ItemDropHitEventArgs(Circle circle, Ball hitBall, int hitBallIndex)
    {
        this.circle = circle;
        this.hitBall = hitBall;
        this.hitBallIndex = hitBallIndex;
    }
}

public class NextShooterBallSetEventArgs : EventArgs
{
    public readonly Circle circle;
    public readonly Ball ball;

    public NextShooterBallSetEventArgs(Circle circle, Ball ball)
    {
        this.circle = circle;
        this.ball = ball;
    }
}
