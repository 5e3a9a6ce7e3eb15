/*
 * Keeps a ring of balls in a linked list and lays them out around this object's origin, each ball
 * taking an angular slice proportional to its size squared. Reposition places the balls from a
 * rotation, with FixRotation adding a correction so the center ball keeps its angle when balls are
 * inserted or removed ahead of it. It also shows the ghost ball at the gap nearest a fixed target
 * angle. AddBall inserts shot balls at that gap. UpdateBalls advances removal animations, deletes
 * finished balls and then calls EraseBalls to flag new runs of three with a higher chain count.
 * Removals, additions, hits and ghost snaps are reported through the public delegates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Circle : MonoBehaviour {
    public const float angleOffset = 0;
    [SerializeField]
    private Ball ballPrefab;
    /// <summary>
    /// Ring order of the balls: index 0 is First, and GetNextBallNode and GetPreviousBallNode wrap
    /// at the ends so the list behaves as a closed ring.
    /// </summary>
    public LinkedList<Ball> balls;
    /// <summary>
    /// Preview ball created in Awake; it is shown only by the Reposition overload that takes a
    /// ghost position and hidden again by the one that does not.
    /// </summary>
    public Ball ghostBall;
    /// <summary>
    /// After Reposition this holds the corrected angle (requested rotation minus fixRotation,
    /// normalized); GetBallRotation, AddBall and WillHitBall all measure angles from it.
    /// </summary>
    public float currentRotation;
    /// <summary>
    /// Scale from the computed radius to world units; radius and ghost distance are both multiplied
    /// by it.
    /// </summary>
    public float distance    = 50f;
    /// <summary>
    /// A value of -1 means no baseline angle for the center ball yet, so the next FixRotation only
    /// records one.
    /// </summary>
    private float prevBallRotation = -1f;
    /// <summary>
    /// Ring index the ghost last snapped to; -1 after the ghost is hidden, so its first placement
    /// does not raise onSnappedDelegate.
    /// </summary>
    private int prevGhostIndex = -1;
    /// <summary>
    /// Uncorrected rotation passed to the last Reposition, used by FixRotation to tell the circle's
    /// own turning from shifts caused by insertions or removals.
    /// </summary>
    private float prevCircleRotation;
    /// <summary>
    /// Accumulated angle subtracted from the requested rotation so the center ball stays put across
    /// ring changes; InitCircle resets it to zero.
    /// </summary>
    private float fixRotation;

    public delegate void OnHitDelegate(Ball ball);
    public OnHitDelegate onHitDelegate;

    public delegate void OnAddDelegate(Ball ball, int ballIndex);
    public OnAddDelegate onAddDelegate;

    /// <summary>
    /// Arguments are the number of flagged balls, the balls, a screen-space center point, their
    /// screen positions, the chain count and whether an item caused the removal.
    /// </summary>
    public delegate void OnRemoveDelegate(int n, Ball[] balls, Vector3 center, Vector3[] positions, int chainCount, bool removeByItem);
    public OnRemoveDelegate onRemoveDelegate;

    public delegate void OnSnappedDelegate();
    public OnSnappedDelegate onSnappedDelegate;

    /// <summary>
    /// Above zero, each ball's radius jitters with Perlin noise by up to about ±0.075 × warning
    /// before scaling by distance.
    /// </summary>
    public int warning;

    enum Direction {
        Prev = 0,
        Next = 1,
    }
    /// <summary>
    /// Ball whose angle FixRotation holds steady; InitCircle sets it to the first ball, and
    /// SetCenterBall replaces it and resets the baseline.
    /// </summary>
    private Ball centerBall;
    private Transform circlePositionTrans;
    /// <summary>
    /// Cooldown in UpdateBalls calls: it is set to 3 while anything is removing and decremented
    /// once per call, which delays the ShotOjama check.
    /// </summary>
    private int removingCount;

    /// <summary>
    /// When true, UpdateBalls never calls ShotOjama.
    /// </summary>
    public bool rivalFlag = false;

    protected UnityEngine.Camera _circleCamera;

    /// <summary>
    /// True while any ball is in a removing, adding or growing state; RemoveExpect clears all blink
    /// marks while this holds.
    /// </summary>
    public virtual bool isAnimationPlaying {
        get {
            foreach (var ball in balls) {
                if (ball.removing || ball.adding || ball.growing) {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Owner passed to BallGenerator when Awake creates the ghost ball; it can be overridden.
    /// </summary>
    public virtual BallGenerator.OWNER ballOwner { 
        get { 
            return BallGenerator.OWNER.PLAYER;
        }
    }

    /// <summary>
    /// Looks up the object tagged "CircleCamera" on first use and caches its camera; it converts
    /// ball world positions to screen points for removal reports.
    /// </summary>
    public virtual UnityEngine.Camera circleCamera {
        get {
            if (_circleCamera == null) {
                _circleCamera = GameObject.FindGameObjectWithTag("CircleCamera").camera;
            }
            return _circleCamera;
        } 
    }

    /// <summary>
    /// Creates the ghost ball hidden, as a child of the circle, with inCircleId -1 and isGhost set
    /// so it is told apart from ring balls, then places the circle at z = -2.
    /// </summary>
    private void Awake() {
        // Setup Ghost Ball
        ghostBall = BallGenerator.GenerateBall(0, ballOwner);
        ghostBall.gameObject.SetActive(false);
        ghostBall.transform.parent = transform;
        ghostBall.name = "Ghost";
        ghostBall.inCircleId = -1;
        ghostBall.isGhost = true;

        this.transform.position = new Vector3(0f, 0f, -2f);
    }

    /// <summary>
    /// Replaces the ring with the given balls in array order and parents them to the circle. The
    /// array must not be empty, because its first ball becomes the center ball. The FixRotation
    /// state is reset before the first layout.
    /// </summary>
    public void InitCircle(Ball[] balls) {
        this.balls = new LinkedList<Ball>();
        foreach (var ball in balls) {
            this.balls.AddLast(ball);

            // リストに登録したらCircleのtranformの子にして
            ball.transform.parent = this.transform;

            // Growアニメをプレイ
            ball.PlayGrowingAnimation();
        }
        prevBallRotation = -1f;
        fixRotation = 0f;
        centerBall = this.balls.First.Value;
        Reposition(currentRotation);
    }

    /// <summary>
    /// Measures how far the center ball's angle moved beyond the circle's own rotation since the
    /// last call and adds that to fixRotation. Example: with 4 equal balls, the center ball at
    /// index 1 sits at 135°. After a ball is inserted before it with an unchanged rotation of 0, it
    /// sits at 180°, so fixRotation gains 45. The corrected rotation becomes 315, which puts the
    /// ball back at 495 ≡ 135°.
    /// </summary>
    private void FixRotation() {
        // A removed center ball is skipped, so the correction freezes until SetCenterBall picks a
        // new one.
        if (centerBall == null || centerBall.removed) {
            return;
        }

        if (prevBallRotation == -1f) {
            // 初回は計算できないのでメインのボールとして設定されているボールの角度をとっておく
            prevBallRotation = GetBallRotation(centerBall);
            return;
        }

        var currentBallRotation = GetBallRotation(centerBall);
        // Change of the uncorrected rotation between Reposition calls; subtracting it leaves only
        // the shift caused by slices moving.
        var diff = currentRotation - prevCircleRotation;

        var diffBallRotation = currentBallRotation - (prevBallRotation + diff);
        fixRotation += diffBallRotation;

        prevBallRotation = GetBallRotation(centerBall);
    }

    public void SetCenterBall(Ball ball) {
        centerBall = ball;
        prevBallRotation = -1f;
    }

    /// <summary>
    /// Plain layout: hides the ghost and clears its snap index before placing the balls.
    /// </summary>
    public void Reposition(float rotation) {
        prevGhostIndex = -1;
        ghostBall.gameObject.SetActive(false);
        Reposition(rotation, null);
    }

    /// <summary>
    /// Places every ball at the middle of its slice, starting from the corrected rotation. When a
    /// ghost position is given, it also places the ghost at the edge of the slice that contains the
    /// fixed target angle.
    /// </summary>
    public void Reposition(float rotation, Vector3? ghostPosition) {
        // Set to the raw rotation first, so GetBallRotation inside FixRotation measures with the
        // uncorrected angle, matching prevCircleRotation.
        currentRotation = rotation;

        FixRotation();
        currentRotation = rotation - fixRotation;
        currentRotation = Utility.NormalizeDegree(currentRotation);

        LinkedListNode<Ball> node = balls.First;
        bool hasGhost = ghostPosition.HasValue;
        // Sum of each ball's size squared; each ball's share of 360° is its size squared over this
        // sum.
        float circumference = CalculateCircumference();
        float currentDegree = currentRotation;

        // Circleの半径を計算
        var radius = CalculateRadius();

        float deg = 0f;

        if (hasGhost) {
			ghostPosition = new Vector3(ghostPosition.Value.x, ghostPosition.Value.y, 0.0f);
            // Target angle for the ghost comes from a fixed LookRotation and not from
            // ghostPosition, so the ghost lands at the same part of the ring each time.
            deg = Quaternion.LookRotation(Vector3.up).eulerAngles.y - 90f;
            deg = Utility.NormalizeDegree(deg);
            ghostBall.gameObject.SetActive(true);
        }
        bool set = false;
        for (int i = 0; i < balls.Count; i++) {
            // Half of this ball's slice. Example: 4 balls of size 1 give circumference 4 and
            // ballDeg 45, so the centers fall at rotation + 45, 135, 225 and 315.
            var ballDeg = 360 * Mathf.Pow(node.Value.size, 2) / circumference / 2;
            currentDegree += ballDeg;

            var diff = Utility.CalculateDiffDegree(currentDegree, deg);
            // Only the first slice whose center is within its half-width of the target takes the
            // ghost.
            if (hasGhost && !set && Mathf.Abs(diff) <= ballDeg) {
                // The snap callback fires only when the ghost moves to a different index than last
                // time, and not while balls are growing.
                if (prevGhostIndex != -1 && prevGhostIndex != i && !IsGrowing() && onSnappedDelegate != null) {
                    onSnappedDelegate();
                }

                // もしGhostBallの位置から近かったらここに設置
                float useDegree = currentDegree;
                // Moves from the slice center to the boundary on the target's side, so the ghost
                // sits in the gap between this ball and its neighbor.
                if (diff <= 0) {
                    useDegree -= ballDeg;
                } else {
                    useDegree += ballDeg;
                }
                // Half a unit outside the ring radius, so the ghost shows just beyond the balls.
                var ghostDistance = radius + 0.5f;
                Vector3 newPosition = Quaternion.Euler(0f, 0f, -useDegree) * new Vector3(ghostDistance * distance, 0f, 0f);
                ghostBall.UpdatePosition(newPosition);
                set = true;
                prevGhostIndex = i;
            }

            // サークル移動
            var distanceB = radius;
            
            if (warning > 0) {
                distanceB += (Mathf.PerlinNoise(i, Time.time * 20.0f) - 0.5f) * (0.15f * warning);
            }

            // Polar to Cartesian: the radial vector is rotated about z by the negated slice angle.
            Vector3 position = Quaternion.Euler(0f, 0f, -currentDegree) * new Vector3(distanceB * distance, 0f, 0f);
            node.Value.UpdatePosition(position);
            // Renames each ball to its ring index on every layout, so names follow the order after
            // inserts and swaps.
            node.Value.name = i.ToString();

            currentDegree += ballDeg;
            node = GetNextBallNode(node);
        }

        // Raw rotation is stored, not the corrected one, as FixRotation compares raw rotations.
        prevCircleRotation = rotation;
    }

    /// <summary>
    /// Walks the same slice layout as Reposition from currentRotation and returns the normalized
    /// center angle of the target ball. It returns 0 when the ball is not in the ring.
    /// </summary>
    private float GetBallRotation(Ball target) {
        var node = balls.Find(target);
        LinkedListNode<Ball> mainball = balls.First;
        float circumference = CalculateCircumference();
        float currentDegree = currentRotation;

        for (int i = 0; i < balls.Count; i++) {
            var ballDeg = 360 * Mathf.Pow(mainball.Value.size, 2) / circumference / 2;
            currentDegree += ballDeg;

            if (mainball == node) {
                return Utility.NormalizeDegree(currentDegree);
            }

            currentDegree += ballDeg;
            mainball = GetNextBallNode(mainball);
        }

        return 0.0f;
    }

    // 一つでもCircle内に普通のボールが存在すればtrueを返す
    public bool NormalBallContains() {
        foreach (var ball in balls) {
            // Only ids below BallGenerator.COLOR_NUM count as normal balls here; the same bound
            // gates chain checks in CheckNeighborChain.
            if (ball.id < BallGenerator.COLOR_NUM) {
                return true;
            }
        }
        return false;
    }

    // サークル内にできたすきまにボールをあてる
    public void AddBall(Vector3 ballPosition, Ball ball, bool isHardDrop) {
        // Inserts a shot ball next to the slice under the fixed target angle, then relays out and
        // plays the adding animation unless it is a hard drop.
        LinkedListNode<Ball> mainball = balls.First;
        float circumference = CalculateCircumference();
        // Half slice for a ball whose size squared is 1; this scan steps every ball by that width,
        // whatever its size.
        var unit = 360f / circumference / 2;
        float currentDegree = currentRotation;
        var deg2 = Quaternion.LookRotation(Vector3.up).eulerAngles.y - 90f;
        deg2 = Utility.NormalizeDegree(deg2);

        ball.transform.parent = transform;
        // Read after reparenting; changing a Transform's parent keeps its world position, so this
        // is where the ball was when it hit.
        var hardDropPosition = ball.transform.position;

        for (int i = 0; i < balls.Count; i++) {
            currentDegree += unit;

            var diff = Utility.CalculateDiffDegree(currentDegree, deg2);
            if (Mathf.Abs(diff) <= unit) {
                // Target at or before the slice center inserts ahead of the ball and reports index
                // i; past the center inserts after it and reports i + 1.
                if (diff <= 0) {
                    balls.AddBefore(mainball, ball);

                    if (onAddDelegate != null) {
                        onAddDelegate(ball, i);
                    }
                } else {
                    balls.AddAfter(mainball, ball);
                    if (onAddDelegate != null) {
                        onAddDelegate(ball, i + 1);
                    }
                }
                break;
            }

            mainball = GetNextBallNode(mainball);
            currentDegree += unit;
        }

        // Relays out with the current, already corrected angle, so FixRotation sees only the
        // insertion's shift.
        Reposition(currentRotation);
        if (!isHardDrop) {
            ball.PlayAddingAnimation(hardDropPosition);
        }
    }

    /// <summary>
    /// Inserts before the ball at index; only indices 0 to Count-1 match, so the ball always lands
    /// ahead of an existing ball. It plays the adding animation from wherever the ball currently
    /// is.
    /// </summary>
    public void AddBlockBall(int index, Ball ball) {
        var currentNode = balls.First;
        for (int i = 0; i < balls.Count; i++) {
            if (i == index) {
                balls.AddBefore(currentNode, ball);
                break;
            }
            currentNode = GetNextBallNode(currentNode);
        }
        ball.transform.parent = transform;
        ball.PlayAddingAnimation(ball.transform.position);
    }

    /// <summary>
    /// Same insertion as AddBlockBall: before the ball at index, reparented, animated from its
    /// current position.
    /// </summary>
    public void AddBall(int index, Ball ball) {
        var currentNode = balls.First;
        for (int i = 0; i < balls.Count; i++) {
            if (i == index) {
                balls.AddBefore(currentNode, ball);
                break;
            }
            currentNode = GetNextBallNode(currentNode);
        }
        ball.transform.parent = transform;
        ball.PlayAddingAnimation(ball.transform.position);
    }

    /// <summary>
    /// 任意のボールを入れ替える
    /// </summary>
    public void SwapBall2() {
        // Swaps two balls on roughly opposite sides of the ring. It needs at least 5 balls and
        // gives up after 10 rejected picks.
        if (balls.Count < 5) {
            return;
        }

        // Swapできなかったら最大10回だけ繰り返す
        int retryMax = 10;
        while (retryMax > 0) {
            // check 2候補選んで被ってたらやり直し
            int swapIndex1 = UnityEngine.Random.Range(1, balls.Count);
            int swapIndex2 = swapIndex1 + balls.Count / 2 + UnityEngine.Random.Range(-1, 2);
            swapIndex2 = swapIndex2 % balls.Count;
            if (swapIndex1 == swapIndex2) {
                retryMax--;
                continue;
            }

            var node1 = GetBallNodeAt(swapIndex1);
            var node2 = GetBallNodeAt(swapIndex2);

            if (node1.Value.adding || node2.Value.adding) {
                retryMax--;
                continue;
            }

            // ひとまわり前のボールには入れ替えられないので回避(わかりにくいので再考)
            if (node1.Value == centerBall || node2.Value == centerBall) {
                retryMax--;
                continue;
            }

            // 入れ替えた後に直列になっていたら回避
            if (CheckNeighborChain(node1, node2.Value.id) || CheckNeighborChain(node2, node1.Value.id)) {
                retryMax--;
                continue;
            }

            // Swap
            var tmp = node1.Value;
            node1.Value = node2.Value;
            node2.Value = tmp;

            // After the swap each ball animates toward the other ball's current position, which is
            // its own new spot.
            node1.Value.PlaySwapAnimation(node2.Value.transform.position);
            node2.Value.PlaySwapAnimation(node1.Value.transform.position);

            Reposition(currentRotation);
            break;
        }
    }

    // サークルの回転前の最終演出
    public void EmitRotationParticle(float emissionRate) {
        // Starts any stopped touch particle and sets the emission rate on every ball each call.
        foreach (var ball in balls) {
            if (!ball.touchParticle.isPlaying) {
                ball.touchParticle.Play();
            }
            ball.touchParticle.emissionRate = emissionRate;
        }
    }

    public void StopRotationParticle() {
        foreach (var ball in balls) {
            if (ball.touchParticle.isPlaying) {
                ball.touchParticle.Stop();
            }
        }
    }

    // せっかくChainしそうだったら避けさせる
    private bool CheckNeighborChain(LinkedListNode<Ball> node, int id) {
        var next1 = GetNextBallNode(node);
        var prev1 = GetPreviousBallNode(node);
        if (id < BallGenerator.COLOR_NUM && id == next1.Value.id && id == prev1.Value.id) {
            return true;
        }

        next1 = GetNextBallNode(node);
        var next2 = GetNextBallNode(next1);

        if (id < BallGenerator.COLOR_NUM && id == next1.Value.id && id == next2.Value.id) {
            return true;
        }

        prev1 = GetPreviousBallNode(node);
        var prev2 = GetPreviousBallNode(prev1);

        if (id < BallGenerator.COLOR_NUM && id == prev1.Value.id && id == prev2.Value.id) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same unit-width scan as AddBall to find the ball beside the target angle.
    /// </summary>
    public Ball WillHitBall(Vector3 ballPosition) {
        LinkedListNode<Ball> mainball = balls.First;
        float circumference = CalculateCircumference();
        var unit = 360f / circumference / 2;
        float currentDegree = currentRotation;
        var deg2 = Quaternion.LookRotation(Vector3.up).eulerAngles.y - 90f;
        deg2 = Utility.NormalizeDegree(deg2);

        for (int i = 0; i < balls.Count; i++) {
            currentDegree += unit;

            var diff = Utility.CalculateDiffDegree(currentDegree, deg2);
            if (Mathf.Abs(diff) <= unit) {
                break;
            }

            mainball = GetNextBallNode(mainball);
            currentDegree += unit;
        }
        // If no slice matched, Count steps of the wrapping walk bring mainball back to First, so
        // the first ball is returned.
        return mainball.Value;
    }

    /// <summary>
    /// Flags every ball with the given id for removal as an item removal with chain count 1 and
    /// reports them all in one onRemoveDelegate call; UpdateBalls does the actual deletion.
    /// </summary>
    public void RemoveId(int id) {
        var spotList = new List<Vector3>();
        var spotList2 = new List<Vector3>();
        var ballList = new List<Ball>();
        Vector3 center = Vector3.zero;
 
        foreach (var ball in balls) {
            if (ball.id == id) {
                ball.removing = true;
                ball.removeByItem = true;
                ball.chainCount = 1;
                ballList.Add(ball);

                spotList.Add(ball.transform.position);
                spotList2.Add(circleCamera.WorldToScreenPoint(ball.transform.position));
            } else {
                // The center is recomputed at the end of each contiguous run in list order, so the
                // reported center belongs to the last run.
                if (spotList.Count > 0) {
                    center = CalculateCenterPosition(spotList.ToArray());
                    spotList.Clear();
                }
            }
        }

        if (spotList.Count > 0) {
            center = CalculateCenterPosition(spotList.ToArray());
        }

        if (onRemoveDelegate != null && ballList.Count > 0) {
            onRemoveDelegate(ballList.Count, ballList.ToArray(), center, spotList2.ToArray(), 1, true);
        }
    }

    // おじゃまボールを透明化
    public void RemoveAllBlocks() {
        // Only flags id 6 balls as removing; UpdateBalls animates and deletes them.
        foreach (var ball in balls) {
            if (ball.id == 6) {
                ball.removing = true;
            }
        }
    }

    // 円内のボールが消えたらつめるのに使う
    protected LinkedListNode<Ball> GetNextBallNode(LinkedListNode<Ball> ball) {
        var node = ball.Next;
        if (node == null) {
            node = balls.First;
        }
        return node;
    }

    // 円内のボールが消えたらつめるのに使う
    protected LinkedListNode<Ball> GetPreviousBallNode(LinkedListNode<Ball> ball) {
        var node = ball.Previous;
        if (node == null) {
            node = balls.Last;
        }
        return node;
    }

    /// <summary>
    /// Counts from First without wrapping; returns -1 when the ball is absent.
    /// </summary>
    public int IndexOfBall(Ball ball) {
        int index = 0;
        var node = balls.First;
        while (node != null) {
            if (ball == node.Value) {
                return index;
            }
            node = node.Next;
            ++index;
        }
        return -1;
    }


    /// <summary>
    /// Returns null for indices outside 0 to Count-1.
    /// </summary>
    public Ball GetBallAt(int index) {
        var currentNode = balls.First;
        for (int i = 0; i < balls.Count; i++) {
            if (i == index) {
                return currentNode.Value;
            }
            currentNode = GetNextBallNode(currentNode);
        }
        return null;
    }

    public LinkedListNode<Ball> GetBallNodeAt(int index) {
        var currentNode = balls.First;
        for (int i = 0; i < balls.Count; i++) {
            if (i == index) {
                return currentNode;
            }
            currentNode = GetNextBallNode(currentNode);
        }
        return null;
    }

    /// <summary>
    /// Per-call step: advances removal animations, deletes balls whose animation finished, and
    /// tracks the highest chain count among them. Once no ball is still removing, it asks
    /// EraseBalls for follow-up runs so combos chain.
    /// </summary>
    public void UpdateBalls() {
        bool hasRemoved = false;
        int count = balls.Count;
        var currentNode = balls.First;
        int chainCount = 0;
        bool displayCombo = false;
        bool removeByItem = false;
        bool removed = false;
        bool removing = false;

        // Iterates the count taken at the start, because nodes are removed while walking; the next
        // node is read before Remove, as a removed node's Next is null.
        for (int i = 0; i < count; i++) {
            var ball = currentNode.Value;
            var nextNode = GetNextBallNode(currentNode);
            if (ball.removing) {
                removing = true;
                // Any removing ball restarts the three-call cooldown.
                removingCount = 3;
                ball.UpdateRemovingAnimation(Time.deltaTime);
                if (!ball.removing) {
                    hasRemoved = true;
                    // Keeps the highest chain count among balls finished this call; because it
                    // starts at 0, any finished ball with a chain count of 1 or more sets
                    // displayCombo.
                    if (chainCount < ball.chainCount) {
                        chainCount = ball.chainCount;
                        displayCombo = true;
                    }
                    if (ball.removeByItem) {
                        removeByItem = true;
                    }
                    balls.Remove(currentNode);
                    // Marked removed before Destroy so FixRotation stops using it if it was the
                    // center ball.
                    ball.removed = true;
                    Destroy(ball.gameObject);
                }
            }
            currentNode = nextNode;
        }

        // New runs are looked for only after the last flagged ball has finished, so each chain
        // step plays out before the next is found.
        if (hasRemoved) {
            foreach (var ball in balls) {
                if (ball.removing) {
                    removingCount = 3;
                    removed = true;
                    break;
                }
            }
            
            if (!removed) {
                // Flagged balls get chainCount + 1, so each follow-up run reports a higher combo.
                removed = EraseBalls(chainCount, removeByItem);
                if (removed) {
                    removingCount = 3;
                }
            }
        }

        // 連鎖が続かなかったらおじゃま判定
        if (App.GameControl.IsMultiPlaying && !rivalFlag && !displayCombo
            && !removed && !hasRemoved && !removing && removingCount <= 0
            && BattleManager.GetInstance().blockManager != null) 
        {
            // Reached only after a call with no removals and the cooldown at 0. Example: removals
            // last seen on call A leave 2; calls B and C take it to 0; call D reaches this line.
            // The check repeats on every later quiet call.
            BattleManager.GetInstance().blockManager.ShotOjama();
        }

        // Decremented after the check, so a freshly set 3 still blocks the check for three more
        // calls.
        if (removingCount > 0) {
            removingCount--;
        }
	}

    /// <summary>
    /// Scans the ring once from First and flags id 7 balls with their neighbors, runs of three or
    /// more equal ids, and id 6 balls next to such runs. It reports all flagged balls in one
    /// callback and returns whether anything was flagged.
    /// </summary>
    public bool EraseBalls(int chainCount, bool removeByItem) {
        List<Vector3> positions = new List<Vector3>();
        List<Ball> removeBalls = new List<Ball>();

        bool removed = false;

        LinkedListNode<Ball> currentNode = balls.First;
        Vector3 center = Vector3.zero;
 
        for (int i = 0; i < balls.Count; i++) {
            
            // Balls already flagged are skipped, so a run found earlier in this pass is not
            // started again.
            if (currentNode.Value.removing) {
                currentNode = GetNextBallNode(currentNode);
                continue;
            }

            // An id 6 ball never starts a run; it is only removed when adjacent to one.
            if (currentNode.Value.id == 6) {
                currentNode = GetNextBallNode(currentNode);
                continue;
            }

            // An id 7 ball is flagged along with both neighbors.
            if (currentNode.Value.id == 7) {
                var prevNode = GetPreviousBallNode(currentNode);
                var nextNode = GetNextBallNode(currentNode);

                // Neighbour checks avoid adding the same ball twice when the ring holds only one
                // or two balls.
                if (prevNode != currentNode) {
                    removeBalls.Add(prevNode.Value);
                }
                removeBalls.Add(currentNode.Value);
                if (nextNode != currentNode && nextNode != prevNode) {
                    removeBalls.Add(nextNode.Value);
                }
             
                var posForCenterCalc = new List<Vector3>();
                // Walks the whole removeBalls list, so balls flagged earlier in this pass are set
                // again with the same values.
                foreach (var ball in removeBalls) {
                    removed = true;
					ball.removing = true;
                    ball.removeByItem = removeByItem;
                    ball.chainCount = chainCount + 1;
                    posForCenterCalc.Add(ball.transform.position);

                    var pos = circleCamera.WorldToScreenPoint(ball.transform.position);
                    positions.Add(pos);

                }
             
                center = CalculateCenterPosition(posForCenterCalc.ToArray());
                currentNode = GetNextBallNode(currentNode);
                continue;
            }

            // Fewer than three balls cannot form a run, so the three-way id check below is
            // skipped.
            if (balls.Count < 3) {
                currentNode = GetNextBallNode(currentNode);
                continue;
            }


			// A run needs this ball and the next two to share an id. The flagged check on the run
			// loop keeps a wrapped run from being counted twice.
			var checkForRemoveNode = GetNextBallNode(currentNode);
			var checkForRemoveNode2 = GetNextBallNode(checkForRemoveNode);

            // 消えるべきか判定
			if ((currentNode.Value.id == checkForRemoveNode.Value.id) && (checkForRemoveNode.Value.id == checkForRemoveNode2.Value.id)) {

                var positionList = new List<Vector3>();

				var tempNode = currentNode;
                var prev = GetPreviousBallNode(tempNode);
                // Holds the ball just before the run and the first ball after it; either is also
                // removed if it has id 6.
                Ball[] adjacentBalls = new Ball[2];
                adjacentBalls[0] = prev.Value;

                // Extends the run forward while the id matches, up to a ball already flagged: a
                // run found from the first ball is met again across the wrap from the last ones.
                for (int j = 0; j < balls.Count; j++) {
					if (tempNode.Value.id == currentNode.Value.id && !tempNode.Value.removing) {
                        removed = true;
						tempNode.Value.removing = true;
						tempNode.Value.removeByItem = removeByItem;
                        tempNode.Value.chainCount = chainCount + 1;
						positionList.Add(tempNode.Value.transform.position);
						var pos = circleCamera.WorldToScreenPoint(tempNode.Value.transform.position);
						positions.Add(pos);

						removeBalls.Add(tempNode.Value);
						tempNode = GetNextBallNode(tempNode);
					} else {
                        // Center of this run; with several runs, the last one computed is what the
                        // callback receives.
                        center = CalculateCenterPosition(positionList.ToArray());
                        positionList.Clear();
                        break;
                    }
                }

                if (positionList.Count > 0) {
                    center = CalculateCenterPosition(positionList.ToArray());
                    positionList.Clear();
                }

                // After the loop, tempNode is the first ball after the run that stopped it, which
                // makes it the trailing neighbor.
                adjacentBalls[1] = tempNode.Value;
                foreach (var ball in adjacentBalls) {
				    if (ball.id == 6) {
                        removed = true;
						ball.removing = true;
						ball.removeByItem = removeByItem;

						var pos = circleCamera.WorldToScreenPoint(ball.transform.position);
						positions.Add(pos);
						removeBalls.Add(ball);
					}
                }
			}
			currentNode = GetNextBallNode(currentNode);
        }

        // Reports the chain count one above the input, matching the count stored on the flagged
        // balls.
        if (onRemoveDelegate != null && removeBalls.Count > 0) {
	        onRemoveDelegate(removeBalls.Count, removeBalls.ToArray(), center, positions.ToArray(), chainCount + 1, removeByItem);
        }
        return removed;
    }

    /// <summary>
    /// Marks with removeBlink the balls the upcoming shot would clear, and clears the mark
    /// everywhere else. Every mark is cleared during animations or when there is no shot.
    /// </summary>
    public void RemoveExpect(Ball willShoot) {
        if (isAnimationPlaying || willShoot == null) {
            foreach (var ball in balls) {
                ball.removeBlink = false;
            }
            return;
        }
        var willHitBall = WillHitBall(willShoot.transform.position);
        var node = balls.Find(willHitBall);

        // An item shot clears every ball sharing the hit ball's id, as RemoveId does, so all of
        // them blink.
        if (willShoot.isItem) {
            foreach (var ball in balls) {
                if (ball.id == willHitBall.id) {
                    ball.removeBlink = true;
                } else  {
                    ball.removeBlink = false;
                }
            }
        } else {
            Ball node1;
            Ball node2;
            Ball node3;
            Ball node4;

            // Picks the four balls around the landing gap so the gap always lies between node3 and
            // node1. With the hit ball on the positive-x side, the shot lands before it; otherwise
            // it lands after it.
            if (willHitBall.transform.position.x > 0) {
                node1 = node.Value;
                node2 = GetNextBallNode(node).Value;
                node3 = GetPreviousBallNode(node).Value;
                node4 = GetPreviousBallNode(GetPreviousBallNode(node)).Value;
            } else {
                node1 = GetNextBallNode(node).Value;
                node2 = GetNextBallNode(GetNextBallNode(node)).Value;
                node3 = node.Value;
                node4 = GetPreviousBallNode(node).Value;
            }

            // Checks pairs in order: both sides of the gap (or any id 7 shot), the two before the
            // gap, then the two after. The first match marks that pair.
            LinkedListNode<Ball> skipNode = null;
            bool skip = false;

            // 修正: アイテムタイプを実際に撃つボールにする
            if (willShoot.id == node3.id && willShoot.id == node1.id || willShoot.id == 7) {
                node3.removeBlink = true;
                node1.removeBlink = true;
                skipNode = GetNextBallNode(balls.Find(node1));
                skip = true;
            } else if (willShoot.id == node3.id && willShoot.id == node4.id) {
                node3.removeBlink = true;
                node4.removeBlink = true;
                skipNode = GetNextBallNode(balls.Find(node3));
                skip = true;
            } else if (willShoot.id == node1.id && willShoot.id == node2.id) {
                node1.removeBlink = true;
                node2.removeBlink = true;
                skipNode = GetNextBallNode(balls.Find(node2));
                skip = true;
            }

            // Starting just after the later marked ball, Count - 2 steps clear every ball except
            // the two adjacent marked ones.
            if (skip) {
                for (int i = 0; i < balls.Count - 2; i++) {
                    skipNode.Value.removeBlink = false;
                    skipNode = GetNextBallNode(skipNode);
                }
            } else {
                foreach (var ball in balls) {
                    ball.removeBlink = false;
                }
            }
        }
    }

    /// <summary>
    /// Each ball destroys itself through BurstAndDestroy; the list is then emptied so no stale
    /// references remain.
    /// </summary>
    public void Burst() {
        foreach (var ball in balls) {
            ball.BurstAndDestroy();
        }
        balls.Clear();
    }

    /// <summary>
    /// Sets the shaking flag on every ball; StopShake clears it.
    /// </summary>
    public void Shake() {
        foreach (var ball in balls) {
            ball.shaking = true;
        }
    }

    public void StopShake() {
        foreach (var ball in balls) {
            ball.shaking = false;
        }
    }

    // 座標の重心を計算
    private Vector3 CalculateCenterPosition(Vector3[] positions) {
        // Uses the middle entry for an odd count and the average of the two middle entries for an
        // even count, then converts world to screen. Example: 4 positions average indices 1 and 2;
        // 3 positions use index 1. Callers pass at least one position.
        Vector3 center = Vector3.zero;

        if (positions.Length % 2 == 0) {
            int posIndex1 = (positions.Length - 1) / 2;
            int posIndex2 = (positions.Length - 1) / 2 + 1;
            if (positions.Length <= 2) {
                posIndex1 = 0;
                posIndex2 = 1;
            }
            var pos1 = positions[posIndex1];
            var pos2 = positions[posIndex2];
            center = (pos1 + pos2) / 2;
            center = circleCamera.WorldToScreenPoint(center);
        } else {
            int posIndex = (positions.Length - 1) / 2;
            center = positions[posIndex];
            center = circleCamera.WorldToScreenPoint(center);
        }
        return center;
    }

    /// <summary>
    /// Gives the ghost the sprite for id from Constants.ballSpriteNames, drawn white at 60% alpha.
    /// </summary>
    public void SetGhost(int id) {
        string spriteName = Constants.ballSpriteNames[id];
        ghostBall.Init(id, spriteName);
        Color color = Color.white;
        color.a = 0.6f;
        ghostBall.color = color;
    }

    public int[] GetBallIds() {
        return balls.Select(b => b.id).ToArray();
    }

    /// <summary>
    /// Radius is the summed size squared divided by 2π; Reposition scales it by distance.
    /// </summary>
    public float CalculateRadius() {
        var circumference = CalculateCircumference();
        return circumference / Mathf.PI / 2;
    }

    // 円周の長さの計算
    protected float CalculateCircumference() {
        // The ring's circumference is the sum of each ball's size squared, so larger balls take
        // more of the ring.
        var total = 0f;

        foreach (var ball in balls) {
            total += Mathf.Pow(ball.size, 2);
        }

        return total;
    }

    /// <summary>
    /// True while any ball is growing; Reposition suppresses snap callbacks then.
    /// </summary>
    private bool IsGrowing() {
        foreach (var ball in balls) {
            if (ball.growing) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Logs the hit and forwards it to onHitDelegate when one is set.
    /// </summary>
    public void OnHit(Ball ball) {
        Debug.Log("Circle On Hit");
        if (onHitDelegate != null) {
            onHitDelegate(ball);
        }
    }
}
