/*
 * Runs one play session of the circle ball game as an application state. OnEnter or OnRetry calls
 * Init, which spawns managers and UI and plays the ready/go popup; the popup's completion calls
 * BeginGame and sets initialized, and after that Update drives the session every frame. Update
 * reads flick and tap input through Control, lets the circle update and reposition, and refills
 * the shooter ball. It answers an emptied circle with a bonus and a delayed new circle, or an
 * overflow with a burst, and ends the game on timeout, rival burst or rival disconnect. Shots are
 * handled by HardDrop and watcher coroutines that hold the adding flag while a ball settles, and
 * FixedUpdate decays the rotation inertia a flick leaves behind. Circle callbacks come back
 * through delegates wired in BeginGame and are republished as public events, and OnClean destroys
 * what Init and BeginGame spawned so that Init can run again.
 */
using System;
using System.Collections;
using Telsatix.GameLibrary;
using UnityEngine;

public class AppStateGame : State<ApplicationManager>
{
    /// <summary>
    /// Static handle that Init reassigns to this object on every start or retry.
    /// </summary>
    public static AppStateGame Instance = null;
    /// <summary>
    /// The events below are raised only through the private On... methods further down, with this
    /// object as sender.
    /// </summary>
    public event EventHandler<GameAppearEventArgs> GameAppear;
    public event EventHandler<DisplayTutorialEventArgs> DisplayTutorial;
    public event EventHandler<HideTutorialEventArgs> HideTutorial;
    public event EventHandler<DisplayReadyEventArgs> DisplayReady;
    public event EventHandler<DisplayGoEventArgs> DisplayGo;
    public event EventHandler<ItemAppearingEventArgs> ItemAppearing;
    public event EventHandler<ItemAppearedEventArgs> ItemAppeared;
    public event EventHandler<DropLaunchEventArgs> DropLaunch;
    public event EventHandler<DropHitEventArgs> DropHit;
    public event EventHandler<RemovedFromCircleEventArgs> RemovedFromCircle;
    public event EventHandler<RemovedAllFromCircleEventArgs> RemovedAllFromCircle;
    public event EventHandler<AddedToCircleEventArgs> AddedToCircle;
    public event EventHandler<ItemDropHitEventArgs> ItemDropHit;
    public event EventHandler<CircleGeneratedEventArgs> CircleGenerated;
    public event EventHandler<CircleSnappedEventArgs> CircleSnapped;
    public event EventHandler<NextShooterBallSetEventArgs> NextShooterBallSet;
    public event EventHandler<GameReadyEventArgs> GameReady;
    public event EventHandler<GameRetryEventArgs> GameRetry;
    public event EventHandler<GameStartedEventArgs> GameStarted;
    public event EventHandler<GameCompletedEventArgs> GameCompleted;
    public event EventHandler<GameOverEventArgs> GameOver;

    public GameObject allBlockDeletePrefab;
    /// <summary>
    /// BGM pitch that UpdateTimerUI raises during the warning time. It is capped at 1.2 and set
    /// back to 1 by OnClean.
    /// </summary>
    private float playingPitch = 1;

    /// <summary>
    /// Mouse position from the previous Control call. It is used only in the editor to build the
    /// previous drag vector.
    /// </summary>
    private Vector3 previousMousePosition = Vector3.zero;
    /// <summary>
    /// Touch position from the previous Control call. It is re-seeded on touch-down so that the
    /// first frame of a drag has zero delta.
    /// </summary>
    private Vector2 previousTouchPosition = Vector2.zero;
    /// <summary>
    /// Last non-zero per-frame rotation together with its Time.time and deltaTime. A release can
    /// reuse it when the release frame itself shows no movement.
    /// </summary>
    private RotateInfo previousRotate = new RotateInfo();
    /// <summary>
    /// Circle-relative drag vector at touch-down. It is compared with the release vector to tell a
    /// tap from a drag.
    /// </summary>
    private Vector3 beginPosition = Vector3.zero;

    // オブジェクト
    private BattleManager battleManager;
    private GameObject comboCountSpawner;
    private GameObject gameSEPlayer;
    /// <summary>
    /// Stays false from the start of Init until the ready/go popup completes. While it is false,
    /// Update and HandleAppUIGamePause return at once.
    /// </summary>
    private bool initialized = false;
    private bool finished = false;
    /// <summary>
    /// Set by WarningCircle when the player circle overflows and its balls are cleared. The next
    /// Update sees the empty circle and takes the burst branch instead of the all-clear bonus, then
    /// resets this flag.
    /// </summary>
    private bool burst = false;
    private bool paused = false;
    private bool timerPaused = false;
    /// <summary>
    /// True while BallAddingWatcher or ItemBallWatcher waits for a shot ball to settle. While it is
    /// set, HardDrop will not shoot, the player circle cannot burst, and FinishGame's completion is
    /// held back.
    /// </summary>
    private bool adding = false;
    /// <summary>
    /// Set when the circle empties, so the empty-circle branch fires once. It is cleared by the
    /// GenerateCircleAfterSeconds callback, or at the end of PlayBurstEffect on the burst path.
    /// </summary>
    public bool waitForGenerating = false;
    private Circle circle;
    private RivalCircle rivalCircle;
    private Shooter shooter;
    private Ball currentBall;

    // パラメータ
    private float currentRotation;
    private Camera circleCamera;
    private Camera rivalCircleCamera;
    private float elapsedTime;
    /// <summary>
    /// Count of emptied circles. BeginGame sets it to 0, each all-clear increments it, and it
    /// selects the data for the next circle.
    /// </summary>
    private int currentCircleStep;
    /// <summary>
    /// Written by OnRemove with the chain count of the latest removal, and zeroed by ChainWatcher
    /// when a shot starts.
    /// </summary>
    private int lastChainCount;
    private bool fastBGMFlag;

    private int playCount = 0;
    private int retryCount = 0;

    /// <summary>
    /// Time.time of the latest touch-down. It is recorded at the end of Control, after the release
    /// check has used it.
    /// </summary>
    private float downTime;
    /// <summary>
    /// Angular velocity added to currentRotation on each FixedUpdate. It is set on release and
    /// zeroed on touch-down and on a drop.
    /// </summary>
    private float rotateInertia;

    /// <summary>
    /// Set by OnPause so that the first Control call after resuming skips release handling, then
    /// cleared.
    /// </summary>
    private bool resetInput;
    private int previousPlaycount;

    void Update()
    {
        // Nothing runs, not even ball updates, until the ready/go popup has completed BeginGame.
        if (!initialized)
        {
            return;
        }

        if (!finished && !paused)
        {
            // The Android back key opens the pause menu in single play only. The return skips the
            // rest of this frame.
            if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
            {
                if (!App.GameControl.IsMultiPlaying)
                {
                    OnPause();
                    return;
                }
            }
            // Input runs first so that a drop fired this frame is already reflected in adding and
            // currentBall when RemoveExpect is chosen.
            Control();
            // While a shot ball is being added, no ball is exempted. Otherwise the current shooter
            // ball is passed through.
            if (!adding)
            {
                circle.RemoveExpect(currentBall);
            }
            else
            {
                circle.RemoveExpect(null);
            }
        }

        if (!paused)
        {
            // Ball updates continue after the game is finished, so running chains can complete
            // while FinishGame waits for them.
            circle.UpdateBalls();
        }

        if (!finished && !paused)
        {
            // An empty circle is handled once per emptying: waitForGenerating blocks re-entry
            // until the next circle exists or the burst effect ends.
            if (circle.balls.Count <= 0 && !waitForGenerating)
            {
                if (!burst)
                {
                    // All-clear path: the effects play at the player frame, the bonus score is
                    // added, and listeners learn the step that was just cleared before it is
                    // incremented.
                    Vector3 framePosition = GameUI.GetInstance().GetPlayerCircleFramePosition();
                    BattleManager.GetInstance().blockManager.PlayAllDeleteEffect(framePosition);

                    BattleManager.GetInstance().AddScore(GameParams.AllDeleteBonus, true);

                    if (GameUI.GetInstance().PlayerMacaroonControl != null)
                    {
                        GameUI.GetInstance().PlayerMacaroonControl.PlayAnim(
                            MacaroonController.ACTION.SMILE, 3, false);
                    }
                    GameUI.GetInstance().CreateClearBonusEffect(framePosition);

                    OnRemovedAllFromCircle(
                        new RemovedAllFromCircleEventArgs(currentCircleStep));

                    // The step is incremented before the data request, so the new circle is
                    // generated for the next step. The same value is reported again by
                    // CircleGenerated.
                    currentCircleStep++;

                    // 次のサークル生成までシューターにあるボールを消す
                    shooter.RemoveInvalidBalls();
                    waitForGenerating = true;

                    // The new circle data is requested now but built only after
                    // GameParams.waitingTimeForNextCircle seconds. The callback then reopens this
                    // branch by clearing waitForGenerating.
                    BallGenerator.RequestNewCircleData(currentCircleStep);
                    StartCoroutine(GenerateCircleAfterSeconds(GameParams.waitingTimeForNextCircle,
                                                              () => {
                                                waitForGenerating = false;
                                            }));
                }
                else
                {
                    // Burst path: the overflow already emptied the circle in WarningCircle.
                    // PlayBurstEffect later finishes the game and clears waitForGenerating.
                    GameUI.GetInstance().KumaControl.PlayAnim(KumaController.ACTION.LOSE, true);
                    waitForGenerating = true;
                    GameController.PlayerBurstFlag = true;
                    StartCoroutine(PlayBurstEffect());
                }
                // Cleared on both paths, so a later empty circle counts as an all-clear unless
                // another overflow sets the flag again.
                burst = false;
            }

            // A new shooter ball is taken only after the watchers have released currentBall and
            // the circle's animation has stopped.
            if (currentBall == null && !circle.isAnimationPlaying)
            {
                if (circle.NormalBallContains())
                {
                    shooter.RemoveInvalidBalls();
                    // When a ball is taken and it is not an item, the circle shows a ghost for its
                    // id. When it is set, NextShooterBallSet lets ChainWatcher stop waiting.
                    shooter.GenerateBalls();
                    currentBall = shooter.GetCurrentBall();
                    if (currentBall != null && !(currentBall.isItem))
                    {
                        circle.SetGhost(currentBall.id);
                    }

                    if (currentBall != null)
                    {
                        OnNextShooterBallSet(
                            new NextShooterBallSetEventArgs(circle, currentBall));
                    }
                }
                else
                {
                    // With no normal ball left in the circle, RemoveAllBlocks is called instead of
                    // loading a shooter ball.
                    circle.RemoveAllBlocks();
                }
            }

            // 警告
            if (elapsedTime > GameParams.battleTimeMax - GameParams.warningTime)
            {
                GameUI.GetInstance().WarningFrameLeft.Play();
                GameUI.GetInstance().WarningFrameRight.Play();
                GameUI.GetInstance().WarningFrameDown.Play();
                GameUI.GetInstance().WarningFrameUp.Play();
            }

            // 終了判定
            if (App.GameControl.IsMultiPlaying)
            {
                // In multiplayer, a timeout first plays the time-up effect for one second. A rival
                // burst finishes the game at once.
                if (elapsedTime > GameParams.battleTimeMax ||
                    GameController.RivalBurstFlag)
                {
                    // The flag is set here so that this block does not run again while StartTimeUp
                    // is waiting. FinishGame sets it as well.
                    finished = true;
                    if (!(GameController.RivalBurstFlag))
                    {
                        StartCoroutine(StartTimeUp());
                    }
                    else
                    {
                        FinishGame();
                    }
                }
            }
            else if (elapsedTime > GameParams.battleTimeMax)
            {
                FinishGame();
            }

            // The UI is updated before the increment, so it shows the time as of the previous
            // frame.
            UpdateTimerUI();

            if (!timerPaused)
            {
                elapsedTime += Time.deltaTime;
            }

            // 相手のレート通信が切断された場合は、YOUの勝利として終了させます。
            if (App.GameControl.IsMultiPlaying)
            {
                // A rival disconnect is recorded as a rival burst, so the session ends as a player
                // win.
                if (GameController.RivalDisconnect)
                {
                    GameController.RivalBurstFlag = true;
                    FinishGame();
                }
            }
        }

        if (!finished)
        {
            // Warning levels are re-evaluated every frame until the game finishes, including while
            // it is paused. The rival circle is null outside multiplayer.
            WarningCircle(circle, false);
            WarningCircle(rivalCircle, true);
        }

        // 動き眠く位置補正
        if (currentBall != null && !adding && !currentBall.isItem)
        {
            // While a normal ball waits in the shooter, the circle is repositioned relative to
            // that ball's world position. Otherwise only the rotation is used.
            circle.Reposition(currentRotation, currentBall.transform.position);
        }
        else
        {
            circle.Reposition(currentRotation);
        }

        // ----- ブロック吹き飛ばし案内表示 ----- START
        if (currentBall != null && currentBall.id == 7)
        {
            if (!(GameUI.GetInstance().HaloIsActive()))
            {
                // For ball id 7 only the halo is shown, at the ball's screen position. Any other
                // ball, or no ball, hides both the arrow and the halo.
                Vector3 screenPosition = circleCamera.WorldToScreenPoint(currentBall.transform.position);
                GameUI.GetInstance().ShowHalo(screenPosition);
            }
        }
        else
        {
            HideArrow();
        }
        // ----- ブロック吹き飛ばし案内表示 ----- END
    }

    /// <summary>
    /// isRival selects the rival circle. Thresholds are shared: 25 or more balls is an overflow, 23 or
    /// more is warning level 2, 21 or more is level 1, and fewer is level 0. Only the player circle
    /// bursts, and only when no ball is being added and no animation is playing.
    /// </summary>
    private void WarningCircle(Circle tempCircle, bool isRival)
    {
        // The rival circle is never created in single play, so that call returns here.
        if (tempCircle == null)
        {
            return;
        }

        if (isRival == false)
        {
            // 複数プレイ用は個別（カゴの数の警告方法が違う）
            if (App.GameControl.IsMultiPlaying)
            {
                // プレイヤーのオーバー
                if (tempCircle.balls.Count >= 25 && !adding &&
                    !(tempCircle.isAnimationPlaying))
                {
                    // Overflow: the balls are cleared and the shooter ball is dropped. The burst
                    // flag makes the next Update take the burst branch when it sees the empty
                    // circle.
                    burst = true;
                    tempCircle.Burst();
                    tempCircle.balls.Clear();
                    shooter.RemoveInvalidBalls();
                    GameUI.GetInstance().PlayerMacaroonControl.SetImpatience(true);
                    currentBall = null;
                    tempCircle.warning = 2;
                }
                // プレイヤーの警告(3)
                else if (tempCircle.balls.Count >= 23)
                {
                    GameUI.GetInstance().WarningFrameLeft.Play();
                    GameUI.GetInstance().WarningFrameRight.Play();
                    GameUI.GetInstance().WarningFrameDown.Play();
                    GameUI.GetInstance().WarningFrameUp.Play();

                    tempCircle.warning = 2;
                    GameUI.GetInstance().PlayerMacaroonControl.SetImpatience(true);
                }
                // プレイヤーの警告(2)
                else if (tempCircle.balls.Count >= 21)
                {
                    tempCircle.warning = 1;
                    GameUI.GetInstance().PlayerMacaroonControl.SetImpatience(true);
                }
                // プレイヤーの正常
                else
                {
                    // Below level 1, all four warning frames are cleared every frame, including
                    // any that Update started for the time warning.
                    tempCircle.warning = 0;
                    GameUI.GetInstance().PlayerMacaroonControl.SetImpatience(false);
                    GameUI.GetInstance().WarningFrameLeft.Clear(true);
                    GameUI.GetInstance().WarningFrameRight.Clear(true);
                    GameUI.GetInstance().WarningFrameDown.Clear(true);
                    GameUI.GetInstance().WarningFrameUp.Clear(true);
                }
            }
            else if (tempCircle.balls.Count >= 25 && !adding && !(tempCircle.isAnimationPlaying))
            {
                burst = true;
                tempCircle.Burst();
                tempCircle.balls.Clear();
                shooter.RemoveInvalidBalls();
                GameUI.GetInstance().PlayerMacaroonControl.SetImpatience(true);
                currentBall = null;
                tempCircle.warning = 2;
            }
            else if (tempCircle.balls.Count >= 23)
            {
                tempCircle.warning = 2;
            }
            else if (tempCircle.balls.Count >= 21)
            {
                tempCircle.warning = 1;
            }
            else
            {
                tempCircle.warning = 0;
            }
        }
        else
        {
            // 複数プレイ用は個別（カゴの数の警告方法が違う）
            if (App.GameControl.IsMultiPlaying)
            {
                // ライバルのオーバー
                if (tempCircle.balls.Count >= 25 && !adding &&
                    !(tempCircle.isAnimationPlaying))
                {
                    // A rival overflow only raises the warning state and the impatience animation.
                    // The rival's burst reaches this side through GameController.RivalBurstFlag.
                    GameUI.GetInstance().RivalMacaroonControl.SetImpatience(true);
                    tempCircle.warning = 2;
                }
                // ライバルの警告(3)
                else if (tempCircle.balls.Count >= 23)
                {
                    tempCircle.warning = 2;
                    GameUI.GetInstance().RivalMacaroonControl.SetImpatience(true);
                }
                // ライバルの警告(2)
                else if (tempCircle.balls.Count >= 21)
                {
                    tempCircle.warning = 1;
                    GameUI.GetInstance().RivalMacaroonControl.SetImpatience(true);
                }
                // ライバルの正常
                else
                {
                    tempCircle.warning = 0;
                    GameUI.GetInstance().RivalMacaroonControl.SetImpatience(false);
                }
            }
            else if (tempCircle.balls.Count >= 25 && !adding && !(tempCircle.isAnimationPlaying))
            {
                tempCircle.warning = 2;
            }
            else if (tempCircle.balls.Count >= 23)
            {
                tempCircle.warning = 2;
            }
            else if (tempCircle.balls.Count >= 21)
            {
                tempCircle.warning = 1;
            }
            else
            {
                tempCircle.warning = 0;
            }
        }
    }

    private void ShowArrow()
    {
        // 矢印表示
        if (!(GameUI.GetInstance().ArrowIsActive()))
        {
            // The arrow is placed at the circle centre offset by its radius along world z, then
            // projected to screen space with the circle camera.
            float radius = circle.CalculateRadius();
            Vector3 circlePosition = circle.transform.position;
            var roundPosition = new Vector3(circlePosition.x,
                                          circlePosition.y,
                                          circlePosition.z + radius);
            Vector3 arrowPosition = circleCamera.WorldToScreenPoint(roundPosition);
            GameUI.GetInstance().ShowArrow(arrowPosition);
        }

        // ハロー表示
        if (!(GameUI.GetInstance().HaloIsActive()))
        {
            // This needs currentBall to be set, because the halo follows the shooter ball's screen
            // position.
            Vector3 screenPosition = circleCamera.WorldToScreenPoint(currentBall.transform.position);
            GameUI.GetInstance().ShowHalo(screenPosition);
        }
    }

    private void HideArrow()
    {
        // 矢印破棄
        if (GameUI.GetInstance().ArrowIsActive())
        {
            // The arrow and the halo are each hidden only if active, so calling this every frame
            // costs only the two checks.
            GameUI.GetInstance().HideArrow();
        }

        // ハロー破棄
        if (GameUI.GetInstance().HaloIsActive())
        {
            GameUI.GetInstance().HideHalo();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Losing focus sends the accumulated play count and resets it. The retry count is sent
        // instead when a game finishes.
        if (pause)
        {
            SendPlayCountTracking();
        }
    }

    private float CalculateRotateDegree(Vector3 currentPosition, Vector3 previousPosition)
    {
        // This is a dead zone around the circle centre: the squared pixel distance is compared
        // with 2 × Screen.width. With a width of 640, drags within about 35.8 px of the centre
        // give no rotation.
        if (currentPosition.sqrMagnitude <= Screen.width * 2)
        {
            return 0;
        }

        // Both vectors lie in the XZ plane, so the LookRotation yaw is the pointer's angle around
        // the circle centre. The difference between the two yaws is the swept angle.
        float curRotY = Quaternion.LookRotation(currentPosition).eulerAngles.y;
        float prevRotY = Quaternion.LookRotation(previousPosition).eulerAngles.y;
        float diff = Utility.CalculateDiffDegree(prevRotY, curRotY);
        // Fewer balls turn faster. With 20 balls, 360/20/25 + 0.5 = 1.22, which is raised to the
        // floor of 1.5. With 5 balls the rate is 3.38. With 0 balls the float division gives
        // infinity, which is clamped to 10.
        float speedRate = (360.0f / circle.balls.Count) / 25 + 0.5f;
        if (speedRate < 1.5f)
        {
            speedRate = 1.5f;
        }
        if (speedRate > 10.0f)
        {
            speedRate = 10;
        }

        return diff *= speedRate;
    }

    private void Control()
    /* フリック回転とドロップ操作 */
    {
        // On touch-down the stored touch is reset to the current one, so the first delta is zero
        // and no jump comes from the previous gesture.
        if (Utility.TouchDown() && Input.touchCount > 0)
        {
            previousTouchPosition = Input.touches[0].position;
        }

        // All pointer positions are made relative to the circle's screen centre, because
        // CalculateRotateDegree measures angles around that point.
        Vector3 circleScreenPosition = circleCamera.WorldToScreenPoint(circle.transform.position);

        Vector3 currentPosition = Vector3.zero;
        Vector3 previousPosition = Vector3.zero;

        // The editor uses the mouse with its stored previous position. Devices use the first
        // touch, and with no touch both vectors stay zero and fall into the dead zone.
        if (Application.isEditor)
        {
            float currentX = (Input.mousePosition.x - circleScreenPosition.x);
            float currentY = (Input.mousePosition.y - circleScreenPosition.y);

            float previousX = previousMousePosition.x - circleScreenPosition.x;
            float previousY = previousMousePosition.y - circleScreenPosition.y;

            currentPosition = new Vector3(currentX, 0, currentY);
            previousPosition = new Vector3(previousX, 0, previousY);

            previousMousePosition = Input.mousePosition;
        }
        else if (Input.touchCount > 0)
        {
            Vector2 touchPosition = Input.touches[0].position;
            Vector2 touchDelta = touchPosition - previousTouchPosition;

            float currentX = (touchPosition.x - circleScreenPosition.x);
            float currentY = (touchPosition.y - circleScreenPosition.y);

            // The previous position is rebuilt from the touch delta, so both vectors share the
            // same circle centre for this frame.
            float previousX = currentX - touchDelta.x;
            float previousY = currentY - touchDelta.y;

            currentPosition = new Vector3(currentX, 0, currentY);
            previousPosition = new Vector3(previousX, 0, previousY);
            previousTouchPosition = touchPosition;
        }

        // --- フリック
        float? rotate = null;

        if (Utility.Touching())
        {
            // While the pointer is held, the rotation is applied directly. Release handling below
            // may reuse this value.
            rotate = CalculateRotateDegree(currentPosition, previousPosition);
            currentRotation += rotate.Value;

            // パーティクルの生成
            float rotationVelocity = (rotate.Value / Time.deltaTime);
            // The particle amount scales with angular speed. 6° in a 1/60 s frame is 360°/s,
            // giving 20 × 1 = 20. 1° per frame gives 3.33. The result is clamped to the range
            // 2–20.
            float amount = Mathf.Clamp(Mathf.Abs(20 * (rotationVelocity / 360)), 2, 20);
            circle.EmitRotationParticle(amount);
        }
        else
        {
            // パーティクルを停止
            circle.StopRotationParticle();
        }


        if (Utility.TouchDown())
        {
            beginPosition = currentPosition;
            rotateInertia = 0;
        }

        // Only non-zero rotations are recorded, so previousRotate holds the last real movement of
        // the drag.
        if (rotate != null)
        {
            if (rotate != 0 || rotate == null)
            {
                previousRotate.rotate = rotate.Value;
                previousRotate.time = Time.time;
                previousRotate.deltaTime = Time.deltaTime;
            }
        }

        // --- ドロップ (回転慣性・ハードドロップチェック)
        if (Utility.TouchUp() && !resetInput)
        {
            // Release handling: the drag length is measured from the touch-down vector to the
            // release vector.
            float distance = (beginPosition - currentPosition).magnitude;
            float deltaTime = Time.deltaTime;

            if (rotate == null)
            {
                rotate = CalculateRotateDegree(currentPosition, previousPosition);
            }

            // If the release frame shows no movement but the last movement was less than 0.1 s
            // earlier, that rotation and its deltaTime are used, so a flick that pauses just
            // before lift-off still keeps its momentum.
            if (rotate == 0 && rotate != null && Time.time - previousRotate.time < 0.1f)
            {
                rotate = previousRotate.rotate;
                deltaTime = previousRotate.deltaTime;
            }

            // Inertia is 70% of the release angular speed, scaled to one fixed step. 6° over 1/60
            // s is 360°/s; 0.7 × 360 × 0.02 = 5.04° per step. It is clamped to ±25.
            rotateInertia = (rotate.Value * 0.7f / deltaTime) * Time.fixedDeltaTime;
            rotateInertia = Mathf.Clamp(rotateInertia, -25, 25);

            // フリックをするとタップでシュートできないのを回避するため
            // 慣性がわずかな値の場合はハードドロップを優先させます。
            if (Mathf.Abs(rotateInertia) < 3)
            {
                rotateInertia = 0;
            }

            // A drop fires only for a short tap. The touch must end within 0.25 s of the recorded
            // touch-down, and the finger must have moved at most Screen.height / 16 pixels, an
            // integer division (1136 / 16 = 71). Inertia of either direction must also be at or below 0.1. The inertia
            // is zeroed so that the circle does not drift after the drop.
            if (downTime + 0.25f >= Time.time && (distance <= Screen.height / 16) && (Mathf.Abs(rotateInertia) <= 0.1f))
            {
                // ドロップ（回転停止のためv=0を明示）
                rotateInertia = 0;
                // HardDrop returns without shooting if there is no current ball or a ball is still
                // being added.
                HardDrop();
            }
        }

        // 止まるボタンを押されたら１フレームだけ停止させます
        if (resetInput)
        {
            // The skip lasts one frame only, because resetInput is cleared whether or not a
            // release happened.
            resetInput = false;
        }

        // 慣性以外の止まるボタン等で停止されると参照できなくなるため、内部で記録しておきます。
        if (Utility.TouchDown())
        {
            // Recorded after the release check, so a touch-down and a release in the same frame
            // are timed against the previous downTime.
            downTime = Time.time;
        }
    }

    void FixedUpdate()
    /* 回転慣性 */
    {
        // The inertia decays geometrically by 0.935 per fixed step and snaps to 0 below 0.5.
        // Starting from 25 it takes 59 steps (25 × 0.935^59 ≈ 0.48).
        if (Mathf.Abs(rotateInertia) > 0)
        {
            if (Mathf.Abs(rotateInertia) < 0.5f)
            {
                rotateInertia = 0;
            }
            else
            {
                rotateInertia *= 0.935f;
                currentRotation += rotateInertia;
            }
        }
    }

    /// <summary>
    /// Each On... raiser passes its event field, this object as sender and the arguments to
    /// SaveInvokeEvent.SafeInvoke.
    /// </summary>
    private void OnGameAppear(GameAppearEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(GameAppear, this, e);
    }

    private void OnDisplayTutorial(DisplayTutorialEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(DisplayTutorial, this, e);
    }

    private void OnHideTutorial(HideTutorialEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(HideTutorial, this, e);
    }

    private void OnDisplayReady(DisplayReadyEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(DisplayReady, this, e);
    }

    private void OnDisplayGo(DisplayGoEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(DisplayGo, this, e);
    }

    private void OnItemAppearing(ItemAppearingEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(ItemAppearing, this, e);
    }

    private void OnItemAppeared(ItemAppearedEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(ItemAppeared, this, e);
    }

    private void OnDropLaunch(DropLaunchEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(DropLaunch, this, e);
    }

    private void OnDropHit(DropHitEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(DropHit, this, e);
    }

    private void OnRemovedFromCircle(RemovedFromCircleEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(RemovedFromCircle, this, e);
    }

    private void OnAddToCircle(AddedToCircleEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(AddedToCircle, this, e);
    }

    private void OnItemDropHit(ItemDropHitEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(ItemDropHit, this, e);
    }

    private void OnRemovedAllFromCircle(RemovedAllFromCircleEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(RemovedAllFromCircle, this, e);
    }

    private void OnCircleGenerated(CircleGeneratedEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(CircleGenerated, this, e);
    }

    private void OnCircleSnapped(CircleSnappedEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(CircleSnapped, this, e);
    }

    private void OnNextShooterBallSet(NextShooterBallSetEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(NextShooterBallSet, this, e);
    }

    private void OnGameRetry(GameRetryEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(GameRetry, this, e);
    }

    private void OnGameReady(GameReadyEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(GameReady, this, e);
    }

    private void OnGameStarted(GameStartedEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(GameStarted, this, e);
    }

    private void OnGameCompleted(GameCompletedEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(GameCompleted, this, e);
    }

    private void OnGameOver(GameOverEventArgs e)
    {
        SaveInvokeEvent.SafeInvoke(GameOver, this, e);
    }

    private void HardDrop()
    /* 打ち出し（発射） */
    {
        if (currentBall != null && !adding)
        {
            if (!currentBall.isItem)
            {
                // Normal ball: it is shot, added to the circle at its current position, and the
                // circle is repositioned. BallAddingWatcher then waits for the add animation.
                shooter.Shoot();

                circle.SetCenterBall(currentBall);
                circle.AddBall(currentBall.transform.position, currentBall, false);
                circle.Reposition(currentRotation);

                // Started by name so that OnClean can stop it with StopCoroutine(string), which
                // only stops coroutines started by name.
                StartCoroutine("BallAddingWatcher");
                StartCoroutine("ChainWatcher");
            }
            else
            {
                // Item ball: it is not added to the circle. ItemBallWatcher animates it toward the
                // ball it will hit and removes balls of that id.
                shooter.Shoot();

                circle.SetCenterBall(currentBall);
                circle.Reposition(currentRotation);

                StartCoroutine("ItemBallWatcher");
                StartCoroutine("ChainWatcher");
            }

            OnDropLaunch(new DropLaunchEventArgs(currentBall.isItem));
        }
    }

    private IEnumerator BallAddingWatcher()
    /* 打ち出したボールが追加を終えるまで待ってから処理 */
    {
        // Holding adding blocks further shots, the burst check and RemoveExpect's exemption until
        // the ball has finished being added.
        adding = true;

        while (currentBall.adding)
        {
            yield return null;
        }

        Singleton<MagicEffectSpawner>.GetInstance().Effect_Add(
            circleCamera.WorldToScreenPoint(currentBall.transform.position));
        OnDropHit(new DropHitEventArgs(currentBall));
        // Clearing currentBall lets Update load the next shooter ball once the circle's animation
        // stops. EraseBalls then starts the match check for the added ball.
        currentBall = null;
        adding = false;
        circle.EraseBalls(0, false);
    }

    private IEnumerator ItemBallWatcher()
    /* アイテム専用 */
    {
        adding = true;

        // The target is looked up before the animation starts, so both the index reported in
        // ItemDropHit and the removed id refer to the ball at the moment of the shot.
        Ball hitBall = circle.WillHitBall(currentBall.transform.position);
        int hitBallIndex = circle.IndexOfBall(hitBall);

        Vector3 originalPosition = currentBall.transform.position;
        Vector3 targetPosition = hitBall.transform.position;
        currentBall.PlayItemShootAnimation(originalPosition, targetPosition);

        while (currentBall.adding)
        {
            yield return null;
        }

        // Every ball with the hit ball's id is removed, and the item ball object is destroyed
        // rather than kept.
        circle.RemoveId(hitBall.id);
        Destroy(currentBall.gameObject);
        OnItemDropHit(new ItemDropHitEventArgs(circle, hitBall, hitBallIndex));
        currentBall = null;
        adding = false;
    }

    private IEnumerator ChainWatcher()
    {
        // The chain count is reset at every shot, so only removals caused by this shot count
        // toward a blast ball.
        lastChainCount = 0;

        // The watcher waits until animations are over, no ball is being added and Update has
        // loaded the next shooter ball, because that ball is what gets turned into a blast ball.
        while ((circle.isAnimationPlaying) || (adding) || (currentBall == null))
        {
            yield return null;
        }

        if (lastChainCount >= GameParams.blastChainCount)
        {
            // The chain count passed to MakeBlastBall is capped at 5. A chain of 7 becomes 5, and
            // counts below GameParams.blastChainCount make no blast ball.
            if (lastChainCount >= 5)
            {
                lastChainCount = 5;
            }

            shooter.MakeBlastBall(lastChainCount);
            circle.SetGhost(currentBall.id);
        }
    }

    private void GenerateCircle()
    /* サークル生成 */
    {
        // The circle is built from the ids last loaded into BallGenerator.ball_data: one
        // player-owned Ball per id, in order.
        int[] idArray = BallGenerator.ball_data.ballIds;
        var ballList = new System.Collections.Generic.List<Ball> { };
        foreach (var id in idArray)
        {
            Ball b = BallGenerator.GenerateBall(id, BallGenerator.OWNER.PLAYER);
            ballList.Add(b);
        }
        circle.InitCircle(ballList.ToArray());
    }

    private IEnumerator GenerateCircleAfterSeconds(float seconds, Action onGenerate)
    {
        // The delay gives BallGenerator.RequestNewCircleData time between the request and the
        // point where ball_data is read.
        yield return new WaitForSeconds(seconds);

        GenerateCircle();
        OnCircleGenerated(new CircleGeneratedEventArgs(currentCircleStep));
        if (onGenerate != null)
        {
            onGenerate();
        }
    }

    private IEnumerator PlayBurstEffect()
    {
        // SE
        App.Sound.PlaySE("BURST", -1, 0, false);
        // The effects play for one second. battleManager.GameStateBurst then runs, FinishGame ends
        // the session, and the empty-circle branch is reopened.
        GameUI.GetInstance().CreateBurstEffect();
        GameUI.GetInstance().CreateBurstSmokeEffect(1);

        yield return new WaitForSeconds(1.0f);

        // 複数の状態でバースト送りの通信を行うと失敗させます
        battleManager.GameStateBurst();

        FinishGame();
        waitForGenerating = false;
    }

    private void OnHit(Ball ball)
    {
        // Hits that arrive after the game has finished are ignored. Otherwise the current shooter
        // ball is added at its own position, whichever ball the circle reports.
        if (finished)
        {
            return;
        }

        circle.AddBall(currentBall.transform.position, currentBall, false);
        currentBall = null;
        circle.EraseBalls(0, false);
        OnDropHit(new DropHitEventArgs(ball));
    }

    private void OnRemove(
        int n,
        Ball[] removedBalls,
        Vector3 center,
        Vector3[] positions,
        int chainCount,
        bool removeByItem)
    {
        // The chain count is stored for ChainWatcher before the score is worked out.
        lastChainCount = chainCount;

        float level = 1.0f;
        int addscore = GameParams.ScoreCombo1;

        if (removedBalls != null)
        {
            foreach (Ball b in removedBalls)
            {
                //7 はダイヤ
                if (b.id == 7)
                {
                    // Score multiplier: any removed ball with id 7 sets the special bonus, but 4
                    // or more removed balls then override it with Remove4Bonus, because that check
                    // comes later.
                    level = GameParams.SpecialDiamondBonus;
                }
            }
            if (removedBalls.Length >= 4)
            {
                level = GameParams.Remove4Bonus;
            }
            if (chainCount == 2)
            {
                addscore = GameParams.ScoreCombo2;
            }
            if (chainCount >= 3)
            {
                addscore = GameParams.ScoreCombo3;
            }
            // The base score comes from the chain count (1, 2, or 3 and more). It is multiplied by
            // the level and truncated toward zero by the int cast.
            addscore = (int)(addscore * level);
        }
        if (!removeByItem)
        {
            // The middle removed ball becomes the centre ball. 5 removed balls give index 2, and 4
            // give index 2 as well, the upper of the two middles.
            int centerBallIndex = removedBalls.Length / 2;
            Ball centerBall = removedBalls[centerBallIndex];
            circle.SetCenterBall(centerBall);
        }

        OnRemovedFromCircle(new RemovedFromCircleEventArgs(
            removedBalls, chainCount, positions, center, addscore));
    }

    private void OnAdd(Ball ball, int ballIndex)
    {
        OnAddToCircle(new AddedToCircleEventArgs(circle, ball, ballIndex));
    }

    private void OnPause()
    {
        // Pausing is refused once the game has finished. The shooter ball is paused and the pause
        // menu is opened.
        if (!finished)
        {
            paused = true;
            if (currentBall != null)
            {
                currentBall.Pause();
            }
            // This keeps the first Control call after resuming from treating a pending release as
            // a tap or a flick.
            resetInput = true;
            App.UI.PauseMenu.Open();
        }
    }

    public void OnResume()
    {
        // Only paused and the ball are restored. resetInput stays set until Control consumes it.
        paused = false;
        if (currentBall != null)
        {
            currentBall.Resume();
        }
    }

    public void ShowResult()
    {
    }

    private void FinishGame()
    {
        // Sets finished at once so that Update stops input, timing and end checks. GameCompleted
        // is raised only after the chain animations settle.
        App.Sound.PlaySE("FINISH", -1, 0, false);
        finished = true;
        GameUI.GetInstance().HideBlinkOverlay();

        // The retry count is sent and reset, and the play count grows by one. That count is sent
        // later, when the application pauses.
        SendRetryCountTracking();
        GainPlayCount();

        StartCoroutine(WaitForChain(() => {
            OnGameCompleted(new GameCompletedEventArgs());
        }));
    }

    private IEnumerator WaitForChain(Action onComplete)
    {
        // GameCompleted waits until no circle animation is running and no ball is being added.
        while (circle.isAnimationPlaying || adding)
        {
            yield return null;
        }

        // One extra frame is yielded for each attack object present on the block manager before
        // the completion callback runs.
        if (BattleManager.GetInstance().blockManager.attackChoco != null)
        {
            yield return null;
        }

        if (BattleManager.GetInstance().blockManager.attackRivalChoco != null)
        {
            yield return null;
        }

        onComplete();
    }

    public void OnRetry()
    {
        // A retry during a running game counts as a retry, while one after finishing does not. The
        // session is then torn down, rebuilt by Init, and GameRetry is raised.
        StopSounds(false);
        if (!finished)
        {
            GainRetryCount();
        }
        OnClean();
        Init();
        OnGameRetry(new GameRetryEventArgs());
    }

    private void OnClean()
    {
        GameUI.GetInstance().WarningFrameLeft.Clear(true);
        GameUI.GetInstance().WarningFrameRight.Clear(true);
        GameUI.GetInstance().WarningFrameDown.Clear(true);
        GameUI.GetInstance().WarningFrameUp.Clear(true);

        GameUI.GetInstance().Hide();
        GameUI.GetInstance().ReleaseVictoryEffect();

        // These watchers were started by name, so they can be stopped by name here.
        StopCoroutine("BallAddingWatcher");
        StopCoroutine("ItemBallWatcher");
        StopCoroutine("ChainWatcher");

        // Ball objects are destroyed immediately, so none survive into the circle and shooter that
        // Init and BeginGame build next.
        foreach (Ball ball in FindObjectsOfType(typeof(Ball)) as Ball[])
        {
            DestroyImmediate(ball.gameObject);
        }
        if (circle != null)
        {
            Destroy(circle.gameObject);
        }
        if (rivalCircle != null)
        {
            Destroy(rivalCircle.gameObject);
        }
        if (shooter != null)
        {
            Destroy(shooter.gameObject);
        }

        if (battleManager != null)
        {
            Destroy(battleManager.gameObject);
        }

        if (comboCountSpawner != null)
        {
            Destroy(comboCountSpawner);
        }

        if (gameSEPlayer != null)
        {
            Destroy(gameSEPlayer);
        }
        // Flags go back to their starting values, and playingPitch returns to 1 for the next
        // session's BGM.
        finished = false;
        paused = false;
        timerPaused = false;
        adding = false;
        fastBGMFlag = false;
        playingPitch = 1;
        burst = false;
    }

    private void OnResult()
    {
        // リザルトへ移行
        App.UI.FadeChocoOut(() => {
            App.State.Change(ApplicationManager.STATE.GAME);
        }, 1f);
    }

    public override void OnEnter()
    {
        // Ads are turned off only in multiplayer. OnExit turns them back on under the same
        // condition.
        if (App.GameControl.IsMultiPlaying)
        {
            App.UI.EnableAds(false);
        }

        Init();

        OnGameAppear(new GameAppearEventArgs());
        // GameControl is notified through SendMessage with a method name as a string. The second
        // message is sent when the fade-in completes.
        App.GameControl.SendMessage("OnCompleteGameStartFadeOut");
        App.UI.FadeChocoIn(() => {
            App.GameControl.SendMessage("OnCompleteGameStartFadeIn");
        }, 1f);
    }

    private void Init()
    {
        // initialized stays false until the popup's onComplete, so Update does nothing during the
        // ready/go sequence.
        initialized = false;
        resetInput = false;

        Instance = this;
        // シグナル送信ラグ対策
        GameController.PlayerBurstFlag = false;
        GameController.RivalBurstFlag = false;
        GameController.RivalDisconnect = false;

        if (App.GameControl.IsMultiPlaying)
        {
            GameObject battleManagerObject = Instantiate(App.GameControl.BattleManagerPrefab) as GameObject;
            if (battleManagerObject != null)
            {
                battleManager = battleManagerObject.GetComponent<BattleManager>();
            }
        }
        else
        {
            GameObject battleManagerObject = Instantiate(App.GameControl.BattleManagerPrefab) as GameObject;
            if (battleManagerObject != null)
            {
                battleManager = battleManagerObject.GetComponent<BattleManager>();
            }
        }

        // Spawns the SE player and the battle manager that OnClean later destroys. The UI is shown
        // and laid out for single or multiplayer.
        gameSEPlayer = Instantiate(App.GameControl.GameSEPlayerPrefab) as GameObject;
        GameUI.GetInstance().Show(App.GameControl.IsMultiPlaying);
        GameUI.GetInstance().Layout(App.GameControl.IsMultiPlaying);

        GameUI.GetInstance().KumaControl.Clear();
        GameUI.GetInstance().PlayerMacaroonControl.Clear(true);
        GameUI.GetInstance().RivalMacaroonControl.Clear(true);

        // マカロン付け替え
        GameUI.GetInstance().PlayerMacaroonControl.SetCostume(CustomSaveData.save_field.macaroonCostume);
        GameUI.GetInstance().RivalMacaroonControl.SetCostume(
            GameController.RivalCostume);

        // The timer UI is set to zero before the popup plays. BeginGame zeroes elapsedTime later.
        ResetTimerUI();

        App.Sound.FadeBGM("PLAYING", 1.0f, LightSoundManager.SOUND_KIND.BGM_00);
        OnGameReady(new GameReadyEventArgs());

        // The popup callbacks are replaced on every Init, so a retry does not stack handlers.
        Singleton<ReadyGoPopup>.GetInstance().onDisplayReady = () => {
            OnDisplayReady(new DisplayReadyEventArgs());
        };

        Singleton<ReadyGoPopup>.GetInstance().onDisplayGo = () => {
            OnDisplayGo(new DisplayGoEventArgs());
        };

        // The game starts when the popup completes: BeginGame builds the circle and shooter,
        // GameStarted is raised, and Update is enabled.
        Singleton<ReadyGoPopup>.GetInstance().onComplete = () => {
            BeginGame();
            OnGameStarted(new GameStartedEventArgs());
            initialized = true;
        };

        Singleton<ReadyGoPopup>.GetInstance().Play();
    }

    private void OnCompleteGameStartFadeIn()
    {
    }

    public override void OnExit()
    {
        if (App.GameControl.IsMultiPlaying)
        {
            App.UI.EnableAds(true);
        }

        // Leaving the state fades the BGM out over 0.2 s and tears the session down. A retry stops
        // the BGM without a fade.
        StopSounds(true);
        OnClean();
    }

    private void ResetTimerUI()
    {
        Singleton<TimeGauge2>.GetInstance().SetTime(0);
        Singleton<TimeClock>.GetInstance().SetClock(0);
    }

    private void UpdateTimerUI()
    {
        Singleton<TimeGauge2>.GetInstance().SetTime(elapsedTime);
        Singleton<TimeClock>.GetInstance().SetClock(elapsedTime);

        // Once the remaining time is within warningTime, the current pitch is applied and then
        // raised by deltaTime / 0.2, which is 5 per second. From 1 it reaches the 1.2 cap in 0.04
        // s of frames.
        if (GameParams.battleTimeMax - elapsedTime <= GameParams.warningTime)
        {
            App.Sound.SetPitch("PLAYING", playingPitch);
            playingPitch += (Time.deltaTime / .2f);
            if (playingPitch >= 1.2f)
            {
                playingPitch = 1.2f;
            }
        }
    }

    private IEnumerator StartTimeUp()
    {
        // The time-up effect plays for one second before FinishGame. Update has already set
        // finished.
        GameUI.GetInstance().CreateTimeUpEffect();
        yield return new WaitForSeconds(1.0f);
        FinishGame();
    }

    private void BeginGame()
    {
        // Builds the play field after the popup: the circle at the player frame with z forced to
        // -100, the circle delegates, the cameras, the shooter, and the rival circle in
        // multiplayer.
        currentCircleStep = 0;

        // サークル生成
        circle = (Instantiate(App.GameControl.CirclePrefab) as GameObject).GetComponent<Circle>();
        GameObject playerCircleFrame = GameObject.FindGameObjectWithTag("PlayerCircleFrame");
        Vector3 circlePosition = playerCircleFrame.transform.position;
        circlePosition.z = -100;
        circle.transform.position = circlePosition;
        GenerateCircle();

        // Circle callbacks are routed to OnHit, OnRemove, OnAdd and the CircleSnapped event. These
        // delegates are the circle's only link back to this state.
        circle.onHitDelegate = (ball) => {
            OnHit(ball);
        };
        circle.onRemoveDelegate = (n, removedBalls, center, positions, chainCount, removeByItem) => {
            OnRemove(n, removedBalls, center, positions, chainCount, removeByItem);
        };
        circle.onAddDelegate = (ball, ballIndex) => {
            OnAdd(ball, ballIndex);
        };
        circle.onSnappedDelegate = () => {
            OnCircleSnapped(new CircleSnappedEventArgs());
        };
        comboCountSpawner = Instantiate(App.GameControl.ComboCountSpawnerPrefab) as GameObject;

        // Both cameras are looked up by tag. Control, ShowArrow and the halo code depend on
        // circleCamera being found here.
        circleCamera = GameObject.FindGameObjectWithTag(
            "CircleCamera").GetComponent<Camera>();
        rivalCircleCamera = GameObject.FindGameObjectWithTag(
            "RivalCircleCamera").GetComponent<Camera>();

        // シューター
        shooter = (Instantiate(App.GameControl.ShooterPrefab) as GameObject).GetComponent<Shooter>();
        shooter.Init();
        shooter.GenerateBalls();
        // The shooter sits at world (0, 0, 7). Its first ball is taken at once and its id is used
        // for the circle ghost.
        shooter.transform.position = new Vector3(0, 0, 7);

        // ボールの取得
        currentBall = shooter.GetCurrentBall();
        circle.SetGhost(currentBall.id);

        if (App.GameControl.IsMultiPlaying)
        {
            // Rivalサークル生成
            rivalCircle = (
                Instantiate(App.GameControl.RivalCirclePrefab) as GameObject).GetComponent<RivalCircle>();
            GameObject rivalCircleFrame = GameObject.FindGameObjectWithTag("RivalCircleFrame");

            Vector3 rivalcirclePosition = rivalCircleFrame.transform.position;
            // The rival circle is placed at its frame with z = 0 and filled from the ball ids
            // supplied by MatchingController.
            rivalcirclePosition.z = 0;
            rivalCircle.transform.position = rivalcirclePosition;
            int[] initialBallIds = Singleton<MatchingController>.GetInstance().RivalInitialBallIds;
            rivalCircle.InitCircle(initialBallIds);
        }

        // Play flags and the clock are reset last, just before initialized is set in the popup's
        // onComplete.
        paused = false;
        finished = false;
        elapsedTime = 0;
    }

    private void StopSounds(bool fade)
    {
        // The BGM fade time is 0.2 s when fading and 0 otherwise. The game-over and game-clear
        // sound effects are always faded out over 0.5 s.
        App.Sound.StopBGM(string.Empty, fade ? 0.2f : 0, LightSoundManager.SOUND_KIND.BGM_00);

        App.Sound.StopSE("GAME_OVER", 0.5f);
        App.Sound.StopSE("GAME_CLEAR", 0.5f);
    }

    private void GainPlayCount()
    {
        playCount++;
    }

    private void GainRetryCount()
    {
        retryCount++;
    }

    private void ResetPlayCount()
    {
        playCount = 0;
    }

    private void ResetRetryCount()
    {
        retryCount = 0;
    }

    private void SendPlayCountTracking()
    {
        // Each counter is sent as a page-view path with the count appended, such as
        // "/playCount/3", and is reset right after sending.
        Native.TrackPageView("/playCount/" + playCount);
        ResetPlayCount();
    }

    private void SendRetryCountTracking()
    {
        Native.TrackPageView("/retryCount/" + retryCount);
        ResetRetryCount();
    }

    public void HandleAppUIGamePause()
    {
        // Pause requests from the app UI are ignored until the ready/go sequence has completed.
        if (!initialized)
        {
            return;
        }
        OnPause();
    }

    /// <summary>
    /// Snapshot of the last non-zero rotation that Control records, used when a release frame has
    /// no movement.
    /// </summary>
    private class RotateInfo
    {
        public float rotate;
        public float time;
        public float deltaTime;
    }
}
