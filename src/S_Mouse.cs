/*
 * Drives one mouse across the brick grid as a state machine. ChangeState picks an animation clip
 * and a duration by the state's enum index and starts StartTween, which moves the grid index and
 * runs a tween coroutine (CurveTween, UniversalTweenWait, MoveToCheese or Electrocute). Each tween
 * ends in OnTweenEnd, which either chains a fixed follow-up state or calls UpdatePosition to
 * choose the next move from the cells around the mouse. Pause, underwater slowdown, gravity
 * polling and undo restore all work through shared fields (p_pause, tweenTimes, tweenCompletition,
 * lastState) that these coroutines read every frame.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;

public class S_Mouse : S_Mono 
{
    #region Public fields
    /// <summary>
    /// Order matters: ChangeState casts the state to int and uses it as the index into
    /// animationClips and tweenTimes, so the clip array must follow this order.
    /// </summary>
    public enum MouseState { WALK, TURN, ELECTROCUTE_FALL, ELECTROCUTE_TOUCH, JUMP_DOWN, JUMP_UP, JUMP_OFF_REEL, MOVE_TO_CHEESE, BEFORE_TURN, BOUNCE_MINI, BOUNCE, BOUNCE_UP, LAND_DOWN, LAND_UP, LAND_REEL, IDLE_START, IDLE, IDLE_END, BEFORE_JUMP_OFF_REEL, BEFORE_JUMP_DOWN, BEFORE_JUMP_UP, ON_REEL, EAT, ESCAPE_UP, ESCAPE_FRONT, ESCAPE_BACK, FALLING, EMPTY }
    /// <summary>
    /// Each cause maps to its own kill statistic in DieAndIncreaseStats, on top of the general
    /// MICE_KILLED count.
    /// </summary>
    public enum MouseDeath { BY_BRICK, BY_HEIGHT, BY_WATER, BY_ACID, BY_ELECTRIC_BRICK, BY_EXPLODING_BRICK, BY_RAT, BY_PLAYER }
    public Transform p_mouseTransform;
    public Transform p_animationRootTransform;
    public Transform p_labelsTransform;
    public Renderer p_mouseRenderer;
    public Animation p_mouseAnimation;
    public AnimationCurve universalLinearCurve;
    public AnimationCurve universalEscapeZCurve;
    public AnimationCurve jumpOffReelYCurve;
    public AnimationCurve walkStartCurve;
    public AnimationCurve jumpDownXCurve;
    public AnimationCurve jumpDownYCurve;
    public AnimationCurve jumpUpXCurve;
    public AnimationCurve jumpUpYCurve;
    public AnimationCurve moveToCheeseYCurve;
    /// <summary>
    /// Handle of the flashing shock tween; ElectrocuteMaterial reads its completed loop count to
    /// choose the material.
    /// </summary>
    private Tweener electrocuteTween;
    public GameObject mouseDeathParticle;
    /// <summary>
    /// Snapshot used to restore the mouse after an undo; its loaded flag makes the saved tween
    /// progress be applied to only one tween.
    /// </summary>
    public S_LevelState.MouseInfo lastState;
    /// <summary>
    /// Set before Start runs so that Init restores from lastState instead of placing the mouse on
    /// the reel.
    /// </summary>
    public bool initingFromUndo;
    #endregion

    #region Protected fields
    /// <summary>
    /// Duration in seconds per MouseState index, filled from clip lengths in Start; it is doubled
    /// while under water and rebuilt on leaving the water.
    /// </summary>
    protected float[] tweenTimes;
    /// <summary>
    /// Progress of the running tween from 0 to 1, shared with CheckIfFalling and
    /// SetTweenCompletion; setting it to 1 from outside ends the running tween loop at its next
    /// condition check.
    /// </summary>
    protected float tweenCompletition;
    /// <summary>
    /// Counts grid moves made by WALK, JUMP_DOWN and JUMP_UP; FALLING does not add to it.
    /// </summary>
    protected int p_moves;

    [SerializeField]
    protected AnimationClip[] animationClips;

    [SerializeField]
    protected PackedSprite underWaterTimer;
    [SerializeField]
    protected SpriteText underWaterSpriteLabel;

    [SerializeField]
    protected MouseState currentState;
    /// <summary>
    /// State before the last ChangeState; WALK uses it to pick the linear curve when walking
    /// continues or the start curve when walking begins.
    /// </summary>
    protected MouseState oldState;
    protected string mouseDeathSoundId = "MouseDeath";
    [SerializeField]
    protected float currentTweenTime;
    [SerializeField]
    protected int p_fallCount;
    
    [SerializeField]
    protected Vector2 p_IndexPosition;
    /// <summary>
    /// Index and direction captured at the start of each tween, before StartTween advances
    /// p_IndexPosition, so callers can tell which cell the mouse is leaving.
    /// </summary>
    protected Vector2 indexAtTweenBeginning;

    [SerializeField]
    protected Vector2[] p_escapeRoutes = new Vector2[] {Vector2.up, Vector2.right, -Vector2.right };
    [SerializeField]
    protected Vector2 p_direction = Vector2.right;
    [SerializeField]
    protected Vector2 tweenMovement = Vector2.zero;
    protected Vector2 directionAtTweenBeginning;

    /// <summary>
    /// True while the CheckIfFalling coroutine should keep polling; it also stops a second poller
    /// from being started.
    /// </summary>
    protected bool checkGravity;

    protected bool waitingForTween;
    protected bool isUnderWater;
    protected float elapsedTimeUnderWater;
    /// <summary>
    /// Remaining delay before a queued reel state change; GetTimeToJumpOffReel returns it.
    /// </summary>
    protected float currentStateDelayElapsedTime;

    protected S_Brick_Manager brickManager;
    protected S_GlobalVariables globalVariables;
    protected S_MiniMap miniMap;
    protected S_Cheese cheeseScript;
    /// <summary>
    /// -1 means no cheese slot has been claimed yet; MOVE_TO_CHEESE asks the cheese for a slot on
    /// first use and keeps it afterwards.
    /// </summary>
    private int p_cheesePositionIndex = -1;

    [SerializeField]
    protected Material p_mouseVoltageMaterial;
    [SerializeField]
    protected Material p_mouseMaterial;
    [SerializeField]
    protected Material p_mouseMaterialLow;

    [SerializeField]
    protected Renderer p_exclamationMarkRenderer;
    /// <summary>
    /// Last brick touched from above, so that the brick's TOUCH_UP event fires once per brick and
    /// not on every UpdatePosition call.
    /// </summary>
    protected Vector2 indexOfUpTouchedBrick;
    protected S_GUI_SpriteElement p_mouseIcon;
    #endregion

    #region Start and Init
    protected virtual void Start()
    {
        // Quality level 0 swaps in the low material; ElectrocuteMaterial repeats the same check
        // when restoring the look.
        if (QualitySettings.GetQualityLevel() < 1)
            p_mouseRenderer.material = p_mouseMaterialLow;

        // Singletons may already have been set by a SetSingletones call from outside before Start.
        if(brickManager == null)
            SetSingletones();

        tweenTimes = new float[animationClips.Length];
        // Fills every slot except the last with the matching clip length; the last slot takes the
        // configured fall time instead.
        for (int i = 0; i < tweenTimes.Length - 1; i++)
        {
            tweenTimes[i] = animationClips[i].length;
        }
        tweenTimes[tweenTimes.Length - 1] = globalVariables.mouseFallTime;
        // Registers with the manager before Init so the mouse is counted while it positions
        // itself.
        brickManager.AddToMouseArray(this);
        
        Init();
    }

    public void SetSingletones()
    {
        brickManager = S_Brick_Manager.instance();
        globalVariables = S_GlobalVariables.instance();
        miniMap = S_MiniMap.instance();
        cheeseScript = S_Cheese.instance();
    }

    /// <summary>
    /// Places the mouse on the reel for a fresh start, or hands off to InitMouseFromUndoInfo when
    /// restoring an undo snapshot.
    /// </summary>
    public virtual void Init()
    {
        // A snapshot taken on the reel before the game started is treated as a fresh spawn: it is
        // marked loaded and the normal reel placement below runs.
        if (initingFromUndo && lastState.state == MouseState.ON_REEL && !lastState.gameStarted)
        {
            lastState.loaded = true;
            initingFromUndo = false;
        }
        if (initingFromUndo)
        {
            InitMouseFromUndoInfo();
            initingFromUndo = false;
            return;
        }
        p_IndexPosition = S_Reel.instance().GetArrayIndex();
        brickManager.SetPositionWithIndex(p_IndexPosition, p_mouseTransform);
        // Pushes the mouse one unit along +z after snapping it to the grid cell.
        p_mouseTransform.position += Vector3.forward;  
        // The minimap icon is only used on grids wider than 15 columns; the same check appears in
        // the undo path.
        if (brickManager.GetArrayWidth() > 15)
        {
            miniMap.AddMouseIcon(this.gameObject);
            miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);
        }
        // Seeds the before-tween getters so they return valid values before the first ChangeState.
        indexAtTweenBeginning = p_IndexPosition;
        directionAtTweenBeginning = p_direction;
    }

    /// <summary>
    /// Rebuilds index, direction, water timer, cheese slot and state from lastState, then restarts
    /// the matching state so its tween resumes with the saved progress.
    /// </summary>
    public virtual void InitMouseFromUndoInfo()
    {
        isUnderWater = lastState.isUnderWater;
        if (isUnderWater)
        {
            // Passes the saved elapsed time so the countdown resumes where it stopped instead of
            // starting over.
            MouseJumpedIntoWater(lastState.elapsedTimeUnderWater);
        }
        p_IndexPosition = lastState.index;
        p_direction = lastState.direction;
        brickManager.SetPositionWithIndex(p_IndexPosition, p_mouseTransform);
        p_cheesePositionIndex = lastState.cheesePositionIndex;
        if (p_direction.x < 0)
        {
            // Labels are detached while the x scale is negated so the mirror is not applied to
            // them, then reattached.
            p_labelsTransform.parent = null;
            p_mouseTransform.localScale = new Vector3(-p_mouseTransform.localScale.x, p_mouseTransform.localScale.y, p_mouseTransform.localScale.z);
            p_labelsTransform.parent = p_mouseTransform; 
        }
        // Both cheese states restart at MOVE_TO_CHEESE, reusing the saved cheese slot, so the
        // approach is replayed.
        if (lastState.state == MouseState.EAT || lastState.state == MouseState.MOVE_TO_CHEESE)
        {
            ChangeState(MouseState.MOVE_TO_CHEESE);
        }
        else if (lastState.state == MouseState.ON_REEL)
        {
            p_mouseTransform.position = lastState.absolutePosition;
            p_mouseTransform.eulerAngles = lastState.absoluteEulerAngles;
            if (lastState.gameStarted)
            {
                // Sets the state directly, without ChangeState, so ChangeStateWithDelay's ON_REEL
                // guard passes and the remaining reel wait is queued.
                oldState = MouseState.ON_REEL;
                currentState = MouseState.ON_REEL;
                lastState.loaded = true;
                p_direction = Vector2.right;
                p_IndexPosition = S_Reel.instance().GetArrayIndex();
                ChangeStateWithDelay(MouseState.BEFORE_JUMP_OFF_REEL, lastState.timeUntilJumpFromReel);
            }
            else 
            {
                currentStateDelayElapsedTime = 0;
                lastState.loaded = true;
                ChangeState(MouseState.ON_REEL);
            }
        }
        else
        {
            ChangeState(lastState.state);
        }
        p_fallCount = lastState.fallCount;

        if (brickManager.GetArrayWidth() > 15)
        {
            miniMap.AddMouseIcon(this.gameObject);
            miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);
            miniMap.ChangeMouseIconDirection(p_mouseIcon, (int)p_direction.x);
        }
    }
    #endregion

    /// <summary>
    /// Queues a state change after delay seconds, but only while on the reel and only if no
    /// countdown is already running; otherwise the call is ignored.
    /// </summary>
    public void ChangeStateWithDelay(MouseState newState, float delay)
    {
        if (currentState != MouseState.ON_REEL || currentStateDelayElapsedTime > 0)
            return;
        currentStateDelayElapsedTime = delay;
        StartCoroutine(ChangeStateWithDelayCoroutine(newState));

    }

    /// <summary>
    /// Counts the delay down once per frame while not paused; during a pause it only waits, so
    /// paused time is not counted.
    /// </summary>
    private IEnumerator ChangeStateWithDelayCoroutine(MouseState newState)
    {
        while (currentStateDelayElapsedTime > 0)
        {
            if (p_pause)
            {
                while (p_pause)
                {
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
            currentStateDelayElapsedTime -= Time.deltaTime;
        }
        // Clears any overshoot so a later ChangeStateWithDelay is not blocked by a negative
        // remainder.
        currentStateDelayElapsedTime = 0;
        ChangeState(newState);
    }

    /// <summary>
    /// Entry point for every state switch: picks the duration and clip by the enum index, restarts
    /// the animation, then starts StartTween for the new state.
    /// </summary>
    public void ChangeState(MouseState newState)
    {
        waitingForTween = false;
        oldState = currentState;
        currentState = newState;
        int animationIndex = (int)currentState;
        currentTweenTime = tweenTimes[animationIndex];
        p_mouseAnimation.Play(animationClips[animationIndex].name, PlayMode.StopAll);
        StartCoroutine(StartTween());
    }

    protected void StartCheckGravity()
    {
        if (!checkGravity)
        {
            checkGravity = true;
            StartCoroutine(CheckIfFalling());
        }
    }

    protected void StopCheckGravity()
    {
        checkGravity = false;
    }

    /// <summary>
    /// Polls at each fixed update whether the cell under the mouse has become free; walking and
    /// turning are cut short so UpdatePosition can switch to FALLING sooner.
    /// </summary>
    IEnumerator CheckIfFalling()
    {
        while (checkGravity)
        {
            if (brickManager.CheckIfIndexFree(p_IndexPosition - Vector2.up))
            {
                if (currentState == MouseState.WALK || currentState == MouseState.BEFORE_TURN || currentState == MouseState.TURN)
                {
                    // Forces the running tween to finish: the loop exits, snaps to its end cell
                    // and calls OnTweenEnd, which then sees the empty cell below.
                    tweenCompletition = 1;
                }
                // Polling stops after the first free cell is seen; a later StartCheckGravity
                // starts it again.
                checkGravity = false;
            }
            if (p_pause)
            {
                while (p_pause)
                {
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForFixedUpdate();
            }
        }
    }

    /// <summary>
    /// Animation speed follows the pause and water state: 0 when paused, 0.5 under water to match
    /// the doubled tween times, otherwise 1.
    /// </summary>
    public void SetActivePause(bool isActivePause)
    {
        p_pause = isActivePause;
        float speed;
        if (p_pause)
            speed = 0.0f;
        else if (isUnderWater)
            speed = 0.5f;
        else
            speed = 1.0f;
        
        foreach (AnimationState state in p_mouseAnimation)
        {
            state.speed = speed;
        }
    }

    /// <summary>
    /// True when the mouse stands on the cheese's cell or one cell to its right; with cheese at
    /// (5,1) that is (5,1) or (6,1).
    /// </summary>
    protected virtual bool CheckIfMoveToCheese()
    {
        if (p_IndexPosition == cheeseScript.GetArrayIndex() || p_IndexPosition == (cheeseScript.GetArrayIndex() + Vector2.right))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Chooses the next state from the grid around p_IndexPosition: death if inside a brick,
    /// FALLING if nothing is below, a brick's TOUCH_UP reaction, cheese, walk, jump down, jump up,
    /// or turn.
    /// </summary>
    public void UpdatePosition()
    {
        if (brickManager.CheckIfIndexFree(p_IndexPosition))
        {
            //Check if falling
            if (brickManager.CheckIfIndexFree(p_IndexPosition - Vector2.up))
            {
                ChangeState(MouseState.FALLING);
            }
            else
            {
                //Mouse is standing on something, triggers specific object events here
                Vector2 standingIndex = p_IndexPosition - Vector2.up;
                // When this returns no element although the cell below is not free, the
                // fall-height check runs instead of a brick reaction.
                S_ArrayElement standingElement = brickManager.GetArrayIndex(standingIndex);
                if (standingElement)
                {
                    if (indexOfUpTouchedBrick != standingIndex)
                    {
                        indexOfUpTouchedBrick = standingIndex;
                        // The brick below can override movement; EMPTY means no reaction and
                        // normal movement continues.
                        MouseState newState = standingElement.OnMouseTouch(S_ArrayElement.MouseTouch.TOUCH_UP, this);
                        if (newState != MouseState.EMPTY)
                        {
                            ChangeState(newState);
                            ResetFallCount();
                            return;
                        }
                    }
                }
                else if (CheckIfDead())
                {
                    return;
                }
                // Reached only when standing, so a landed mouse starts counting falls from zero
                // again.
                ResetFallCount();

                if (CheckIfMoveToCheese())
                {
                    ChangeState(MouseState.MOVE_TO_CHEESE);
                    return;
                }
                // Facing right from (3,2): (4,2) free and (4,1) free gives a jump down to (4,1);
                // (4,2) free with (4,1) occupied gives a walk.
                if (brickManager.CheckIfIndexFree(p_IndexPosition + p_direction))
                {
                    if (brickManager.CheckIfIndexFree(p_IndexPosition + p_direction - Vector2.up))
                    {
                        ChangeState(MouseState.BEFORE_JUMP_DOWN);
                    }
                    else
                    {
                        ChangeState(MouseState.WALK);
                    }
                }
                else
                {
                    // The blocked cell ahead may be outside the grid columns; only in-range cells
                    // are looked up and get a NEAR event.
                    if ((int)((p_IndexPosition + p_direction).x) < brickManager.GetArrayWidth() && (int)((p_IndexPosition + p_direction).x) > -1)
                    {
                        S_ArrayElement frontElement = brickManager.GetArrayIndex(p_IndexPosition + p_direction);
                        if (frontElement != null)
                        {
                            if ((int)p_direction.x == 1)
                                frontElement.OnMouseNear(S_ArrayElement.MouseTouch.NEAR_LEFT, this);
                            else
                                frontElement.OnMouseNear(S_ArrayElement.MouseTouch.NEAR_RIGHT, this);
                        }
                        // Jumping up needs both the cell above the obstacle and the cell above the
                        // mouse free; from (3,2) facing right that is (4,3) and (3,3).
                        if (brickManager.CheckIfIndexFree(p_IndexPosition + p_direction + Vector2.up) && brickManager.CheckIfIndexFree(p_IndexPosition + Vector2.up))
                        {
                            ChangeState(MouseState.BEFORE_JUMP_UP);
                        }
                        else
                        {
                            ChangeState(MouseState.BEFORE_TURN);
                        }
                    }
                    else
                    {
                        ChangeState(MouseState.BEFORE_TURN);
                    }
                }
            }
        }
        else
        {
            //Mouse is under the brick
            DieAndIncreaseStats(MouseDeath.BY_BRICK, true, true);
        }
    }

    /// <summary>
    /// Per-state setup run by ChangeState: records the before-tween index and direction, moves the
    /// grid index for moving states, turns gravity polling on or off, and runs the tween whose end
    /// calls OnTweenEnd.
    /// </summary>
    protected virtual IEnumerator StartTween()
    {
        indexAtTweenBeginning = p_IndexPosition;
        directionAtTweenBeginning = p_direction;
        switch (currentState)
        {
            case MouseState.WALK:
                
                StartCheckGravity();
                tweenMovement = p_direction;
                // The index moves at the start of the tween, so during the walk p_IndexPosition
                // already names the target cell.
                p_IndexPosition += tweenMovement;
                p_moves++;
                miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);

                if (oldState == MouseState.WALK)
                {
                    yield return StartCoroutine(CurveTween(universalLinearCurve, null, universalEscapeZCurve));
                }
                else
                {
                    yield return StartCoroutine(CurveTween(walkStartCurve, null, universalEscapeZCurve));
                }
                break;

            case MouseState.IDLE_START:
                
                StartCheckGravity();
                tweenMovement = Vector2.zero;
                yield return StartCoroutine(UniversalTweenWait());
                break;

            case MouseState.IDLE:
               
                StartCheckGravity();
                tweenMovement = Vector2.zero;
                yield return StartCoroutine(UniversalTweenWait());
                break;

            case MouseState.IDLE_END:
                
                StartCheckGravity();
                tweenMovement = Vector2.zero;
                yield return StartCoroutine(UniversalTweenWait());

                break;

            case MouseState.TURN:
                StartCheckGravity();
                // Detached for the turn; OnTweenEnd reattaches them after the scale flip so they
                // are not mirrored.
                p_labelsTransform.parent = null;
                tweenMovement = Vector2.zero;
                yield return StartCoroutine(UniversalTweenWait());
                break;
            case MouseState.ELECTROCUTE_FALL:
            case MouseState.ELECTROCUTE_TOUCH:
                StopCheckGravity();
                AudioController.Play("MouseTouchesVoltageBrick");
                tweenMovement = Vector2.zero;
                p_mouseRenderer.material = p_mouseVoltageMaterial;
                // Stops the running tweens, gravity poller and underwater timer so no other state
                // change can happen during the shock; the death follows from the HOTween
                // completion callback.
                StopAllCoroutines();
                yield return StartCoroutine(Electrocute());
                break;

            case MouseState.JUMP_DOWN:

                StopCheckGravity();
                
                p_fallCount++;
                tweenMovement = -Vector2.up + p_direction;
                p_IndexPosition += tweenMovement;
                p_moves++;
                miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);

                // Checked at the start of the jump so a liquid under the landing cell can react
                // while the mouse is still in the air.
                MouseLiquidCheck();
                yield return StartCoroutine(CurveTween(jumpDownXCurve, jumpDownYCurve, universalEscapeZCurve));
                break;

            case MouseState.JUMP_UP:

                StopCheckGravity();
                tweenMovement = Vector2.up + p_direction;
                p_IndexPosition += tweenMovement;
                p_moves++;
                miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);

                // Checked only when already under water, where it detects leaving the liquid.
                if (isUnderWater)
                {
                    MouseLiquidCheck();   
                }
                yield return StartCoroutine(CurveTween(jumpUpXCurve, jumpUpYCurve, universalEscapeZCurve));
                break;

            case MouseState.FALLING:

                StopCheckGravity();
                p_fallCount++;
                tweenMovement = -Vector2.up;
                p_IndexPosition += tweenMovement;
                MouseLiquidCheck();
                yield return StartCoroutine(CurveTween(null, universalLinearCurve, universalEscapeZCurve));
                break;

            case MouseState.JUMP_OFF_REEL:

                StopCheckGravity();
                // The manager is told at the start of the jump, not when the mouse lands.
                brickManager.MouseJumpedOfReel();
                tweenMovement = Vector2.zero;
                yield return StartCoroutine(CurveTween(null, jumpOffReelYCurve, universalLinearCurve));
                break;

            case MouseState.MOVE_TO_CHEESE:
                // Heading for the cheese clears the danger marker; when this is the last mouse,
                // undo is switched off.
                MouseInDanger(false);
                if (brickManager.CheckIfLastMouse(this))
                {
                    brickManager.SetUndoButtonEnabled(false);
                }
                Vector3 directionOffset = Vector3.zero;
                // A 90 degree yaw offset, signed by the facing, is combined with the flat look
                // rotation toward the cheese so the mouse meets it from the side it faces.
                if (p_direction.x < 0)
                    directionOffset.y = 90;
                else
                    directionOffset.y = -90;

                StopCheckGravity();
                tweenMovement = Vector2.zero;
                Transform mousePositionTransform;
                // The first approach claims a slot from the cheese; an undo restore reuses the
                // saved slot with the second argument false.
                if (p_cheesePositionIndex == -1)
                {
                    p_cheesePositionIndex = cheeseScript.GetMousePositionIndex();
                    mousePositionTransform = cheeseScript.GetMouseTransform(p_cheesePositionIndex, true);
                }
                else
                {
                    mousePositionTransform = cheeseScript.GetMouseTransform(p_cheesePositionIndex, false);
                }
                Vector3 lookDirection = cheeseScript.GetWorldPosition() - mousePositionTransform.position;
                // Zeroing y keeps the look rotation level so the mouse only yaws toward the
                // cheese.
                lookDirection.y = 0;
                Quaternion desiredRotation = Quaternion.LookRotation(lookDirection);

                
                yield return StartCoroutine(MoveToCheese(mousePositionTransform.position, desiredRotation * Quaternion.Euler(directionOffset)));
                break;

            case MouseState.LAND_DOWN:

                tweenMovement = Vector2.zero;
                // A landing that kills the mouse skips the wait, so OnTweenEnd is never reached.
                if (!CheckIfDead())
                {
                    StartCheckGravity();
                    yield return StartCoroutine(UniversalTweenWait());
                }
                break;

            case MouseState.BOUNCE_MINI:
            case MouseState.BOUNCE:
            case MouseState.BOUNCE_UP:
            case MouseState.LAND_UP:
            case MouseState.LAND_REEL:
            case MouseState.BEFORE_JUMP_DOWN:
            case MouseState.BEFORE_JUMP_UP:
                tweenMovement = Vector2.zero;
                StartCheckGravity();
                yield return StartCoroutine(UniversalTweenWait());
                break;

            case MouseState.BEFORE_TURN:
                // At the first or last column the manager spawns an invisible wall at the mouse's
                // index.
                if ((int)p_IndexPosition.x == 0 || (int)p_IndexPosition.x == brickManager.GetArrayWidth() - 1)
                {
                    brickManager.SpawnInvisibleWall(p_IndexPosition);
                }
                tweenMovement = Vector2.zero;
                StartCheckGravity();
                yield return StartCoroutine(UniversalTweenWait());
                break;
            // The reel state runs no tween; it waits for ChangeStateWithDelay or an outside call.
            case MouseState.ON_REEL:
                break;

            case MouseState.BEFORE_JUMP_OFF_REEL:
            case MouseState.EAT:
                StopCheckGravity();
                tweenMovement = Vector2.zero;
                yield return StartCoroutine(UniversalTweenWait());

                break;
        }
    }

    /// <summary>
    /// Runs when a tween finishes: fixed wind-up states chain to their jumps, reel and turn states
    /// settle the mouse, death or eating ends it, and the remaining states fall through to
    /// UpdatePosition.
    /// </summary>
    protected virtual void OnTweenEnd()
    {
        switch (currentState)
        {
            case MouseState.JUMP_OFF_REEL:
                // Snaps to the exact cell, then either falls on through UpdatePosition or plays
                // the reel landing.
                brickManager.SetPositionWithIndex(p_IndexPosition, p_mouseTransform);
                if (brickManager.CheckIfIndexFree(p_IndexPosition - Vector2.up))
                    UpdatePosition();
                else
                    ChangeState(MouseState.LAND_REEL);
                break;

            case MouseState.ELECTROCUTE_FALL:
            case MouseState.ELECTROCUTE_TOUCH:
                DieAndIncreaseStats(MouseDeath.BY_ELECTRIC_BRICK, true, true);
                break;

            case MouseState.MOVE_TO_CHEESE:
                // Hands the transform to the cheese with the claimed slot, then starts eating and
                // updates the mice counter.
                cheeseScript.ParentAndPlayButtonAnimation(p_mouseTransform, p_cheesePositionIndex);
                
                ChangeState(MouseState.EAT);
                brickManager.UpdateMiceLabel();
                break;

            case MouseState.BEFORE_JUMP_DOWN:
                ChangeState(MouseState.JUMP_DOWN);
                break;
            case MouseState.BEFORE_JUMP_UP:
                ChangeState(MouseState.JUMP_UP);
                break;
            case MouseState.BEFORE_JUMP_OFF_REEL:
                ChangeState(MouseState.JUMP_OFF_REEL);
                break;

            case MouseState.BEFORE_TURN:
                S_ArrayElement collisionElement = brickManager.GetArrayIndex(p_IndexPosition + p_direction);
                // An element in front gets TOUCH_SIDE and its returned state is used directly,
                // unless the floor has vanished, in which case UpdatePosition handles the fall.
                if (collisionElement)
                {
                    if (brickManager.CheckIfIndexFree(p_IndexPosition - Vector2.up))
                        UpdatePosition();
                    else
                        ChangeState(collisionElement.OnMouseTouch(S_ArrayElement.MouseTouch.TOUCH_SIDE, this));
                }
                else
                {
                    if (brickManager.CheckIfIndexFree(p_IndexPosition - Vector2.up))
                        UpdatePosition();
                    else
                        ChangeState(MouseState.TURN);
                }
                break;
            case MouseState.TURN:
                // The turn is applied only now, after the animation, so the direction, escape
                // routes, minimap icon and mirrored scale all change together.
                p_direction = -p_direction;
                for (int i = 0; i < p_escapeRoutes.Length; i++)
                {
                    p_escapeRoutes[i].x = -p_escapeRoutes[i].x;
                }
                miniMap.ChangeMouseIconDirection(p_mouseIcon, (int)p_direction.x);
                p_mouseTransform.localScale = new Vector3(-p_mouseTransform.localScale.x, p_mouseTransform.localScale.y, p_mouseTransform.localScale.z);
                p_labelsTransform.parent = p_mouseTransform; 
                UpdatePosition();
                break;
            case MouseState.ON_REEL:
                break;
            case MouseState.EAT:
                p_mouseAnimation.Play("eat");
                AudioController.Play("MouseEat", transform);
                // Ends all coroutines, including gravity and underwater timers, so an eating mouse
                // takes no more steps and cannot drown.
                StopAllCoroutines();
                break;
            default:
                // Only moves that changed the cell count as travelled tiles; falls, idles,
                // landings and bounces only go on to UpdatePosition.
                if (currentState == MouseState.JUMP_DOWN || currentState == MouseState.JUMP_UP || currentState == MouseState.WALK)
                {
                    S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.MICE_TRAVELED_TILES, 1);
                }
                UpdatePosition();
                break;
        }
    }

    /// <summary>
    /// Moves the transform from its current position to the cell of the already updated index, each
    /// axis following its curve at t = elapsed / currentTweenTime plus any saved undo progress; a
    /// null curve keeps that axis at its start value until the final snap.
    /// </summary>
    protected IEnumerator CurveTween(AnimationCurve xCurve, AnimationCurve yCurve, AnimationCurve zCurve, float xModifier = 1, float yModifier = 1, float zModifier = 1)
    {
        float elapsedTweenTime = 0;
        float beforeUndoTweenCompletion = 0.0f;
        Vector3 startPosition = p_mouseTransform.position;
        Vector3 newPosition = Vector3.zero;
        Vector3 endPosition = brickManager.CalculateBrickPosition(p_IndexPosition, p_mouseTransform);
        Vector3 movement = endPosition - startPosition;
        newPosition = startPosition;
        // The first tween after an undo restore adds the saved progress once, so a tween half done
        // at the snapshot resumes at 0.5.
        if(!lastState.loaded)
        {
            beforeUndoTweenCompletion = lastState.currentTweenTime;
            lastState.loaded = true;
        }
        tweenCompletition = 0;
        while (tweenCompletition < 1.0f)
        {

            elapsedTweenTime += Time.deltaTime;
            // With currentTweenTime 0.5 and 0.25 s elapsed, t is 0.5; with a saved progress of 0.3
            // it is 0.8.
            tweenCompletition = elapsedTweenTime / currentTweenTime + beforeUndoTweenCompletion;
            if (xCurve != null)
                newPosition.x = startPosition.x + xCurve.Evaluate(tweenCompletition) * movement.x;
            if (yCurve != null)
                newPosition.y = startPosition.y + yCurve.Evaluate(tweenCompletition) * movement.y;
            if (zCurve != null)
                newPosition.z = startPosition.z + zCurve.Evaluate(tweenCompletition) * movement.z;
            p_mouseTransform.position = newPosition;
            if (p_pause)
            {
                while (p_pause)
                {
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }

        }

        // The final snap removes any curve overshoot or frame rounding before OnTweenEnd picks the
        // next state.
        p_mouseTransform.position = endPosition;
        OnTweenEnd();
        tweenCompletition = 0;
    }

    protected IEnumerator Electrocute()
    {
        // A relative target of zero leaves the position unchanged, so this is nine loops of 0.1 s
        // whose steps flash the material and whose completion calls OnTweenEnd.
        electrocuteTween = HOTween.To(p_mouseTransform, 0.1f, new TweenParms().Prop("position", Vector3.zero, true).Loops(9).OnStepComplete(ElectrocuteMaterial).OnComplete(OnTweenEnd));
        yield return StartCoroutine(electrocuteTween.WaitForCompletion()); 
    }

    /// <summary>
    /// ESCAPE_FRONT and ESCAPE_BACK are rewritten to WALK before running StartTween, so they move
    /// like a walk without a new animation being played.
    /// </summary>
    protected IEnumerator Escape()
    {
        switch (currentState)
        {
            case MouseState.ESCAPE_FRONT:
            case MouseState.ESCAPE_BACK:
                currentState = MouseState.WALK;
                break;
        }
        yield return StartCoroutine(StartTween());
    }

    protected IEnumerator EscapeUp()
    {
        yield return StartCoroutine(CurveTween(null, jumpUpYCurve, universalEscapeZCurve));
    }

    /// <summary>
    /// Waits 0.2333 s, moves and rotates into the cheese slot during the middle of the clip, waits
    /// 0.2 s more, then calls OnTweenEnd.
    /// </summary>
    protected IEnumerator MoveToCheese(Vector3 eatPosition, Quaternion eatRotation)
    {
        #region REMAKE
        yield return StartCoroutine(WaitForTime(0.2333f));

        float elapsedTweenTime = 0;
        // The movement fills what is left of the clip: a 1.5 s clip gives 1.5 - 0.2333 - 0.2 =
        // 1.0667 s.
        float moveToCheeseTime = currentTweenTime - 0.2333f - 0.2f;
        Vector3 startPosition = p_mouseTransform.position;
        Vector3 newPosition = Vector3.zero;
        Vector3 movement = eatPosition - startPosition;
        newPosition = startPosition;
        tweenCompletition = 0;
        // Rotation runs as a separate HOTween tween of the same length, so it is not frozen by
        // p_pause like the position loop.
        HOTween.To(p_mouseTransform, moveToCheeseTime, new TweenParms().Prop("rotation", eatRotation).Ease(EaseType.EaseInOutSine));

        while (tweenCompletition < 1.0f)
        {
            // Progress is computed before the time is added, so the first frame starts exactly at
            // the start position.
            tweenCompletition = elapsedTweenTime / moveToCheeseTime;
            newPosition.x = startPosition.x + universalLinearCurve.Evaluate(tweenCompletition) * movement.x;
            newPosition.y = startPosition.y + moveToCheeseYCurve.Evaluate(tweenCompletition) * movement.y;
            newPosition.z = startPosition.z + universalLinearCurve.Evaluate(tweenCompletition) * movement.z;
            p_mouseTransform.position = newPosition;
            
            if (p_pause)
            {
                while (p_pause)
                {
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
            elapsedTweenTime += Time.deltaTime;
        }

        p_mouseTransform.position = eatPosition;
        yield return StartCoroutine(WaitForTime(0.2f));
        OnTweenEnd();
        #endregion
    }

    /// <summary>
    /// Waits out currentTweenTime without moving the mouse, freezing while paused, then calls
    /// OnTweenEnd; like CurveTween it adds saved undo progress once.
    /// </summary>
    protected IEnumerator UniversalTweenWait()
    {
        //Method to handle timing when new animation is played
        float elapsedTweenTime = 0;
        float beforeUndoTweenCompletion = 0.0f;

        if (!lastState.loaded)
        {
            beforeUndoTweenCompletion = lastState.currentTweenTime;
            lastState.loaded = true;
        }

        tweenCompletition = 0;

        while (tweenCompletition < 1.0f)
        {
            tweenCompletition = elapsedTweenTime / currentTweenTime + beforeUndoTweenCompletion;
            if (p_pause)
            {
                while (p_pause)
                {
                    yield return null;
                }
            }
            else
                yield return new WaitForEndOfFrame();
            elapsedTweenTime += Time.deltaTime;
        }
        OnTweenEnd();
        tweenCompletition = 0;
    }

    /// <summary>
    /// Returns whether the current cell holds liquid and starts the liquid's reaction with a delay
    /// matched to the move: half the tween plus 0.1 s for a jump down (0.4 s for a 0.6 s jump), the
    /// full tween for a fall.
    /// </summary>
    protected bool MouseLiquidCheck()
    {
        if (brickManager.CheckIfLiquidElementOnIndex(p_IndexPosition))
        {
            if (currentState != MouseState.JUMP_UP)
            {
                if (currentState == MouseState.JUMP_DOWN)
                    StartCoroutine(brickManager.GetLiquidElement(p_IndexPosition).OnLiquidTouch(currentTweenTime / 2 + 0.1f, this));
                else if (currentState == MouseState.FALLING)
                    StartCoroutine(brickManager.GetLiquidElement(p_IndexPosition).OnLiquidTouch(currentTweenTime, this));
            }
            return true;
        }
        else
        {
            // A jump up into a cell without liquid is how the mouse leaves the water.
            if(currentState == MouseState.JUMP_UP && isUnderWater)
                MouseJumpedOutOfWater();
            return false;
        }
    }

    /// <summary>
    /// Starts the drowning countdown and slows the mouse; it runs on first entry, or again when a
    /// positive saved time is passed on undo restore.
    /// </summary>
    public void MouseJumpedIntoWater(float startElapsedTime = 0)
    {
        if (!isUnderWater || startElapsedTime > 0)
        {
            underWaterTimer.PlayAnim((int)startElapsedTime);
            // The label shows whole seconds left: with a maximum of 10 and 3.7 s already spent it
            // shows 7.
            underWaterSpriteLabel.Text = (globalVariables.mouseUnderWaterMaxTime - (int)startElapsedTime).ToString();
            underWaterSpriteLabel.renderer.enabled = true;
            underWaterTimer.renderer.enabled = true;
            isUnderWater = true;
            StartCoroutine(UnderwaterCoroutine(startElapsedTime));
            // Doubling every duration slows all later moves; the already running state keeps its
            // currentTweenTime until the next ChangeState.
            for(int i = 0; i < tweenTimes.Length; i++)
            {
                tweenTimes[i] = tweenTimes[i] * 2;
            }
            // During a global pause the speed stays at 0; SetActivePause applies 0.5 on resume
            // because isUnderWater is set.
            if (!brickManager.isActivePause)
            {
                foreach (AnimationState state in p_mouseAnimation)
                    state.speed = 0.5f;
            }
        }
    }

    /// <summary>
    /// Reverses the water slowdown: records whole seconds spent under water as a stat, hides the
    /// timer, rebuilds tweenTimes from clip lengths, and updates currentTweenTime so the running
    /// state speeds up at once.
    /// </summary>
    protected void MouseJumpedOutOfWater()
    {
        isUnderWater = false;
        S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.SECONDS_UNDER_WATER, Mathf.FloorToInt(elapsedTimeUnderWater));
        underWaterSpriteLabel.renderer.enabled = false;
        underWaterTimer.renderer.enabled = false;
        for (int i = 0; i < tweenTimes.Length - 1; i++)
        {
            tweenTimes[i] = animationClips[i].length;
        }
        tweenTimes[tweenTimes.Length - 1] = globalVariables.mouseFallTime;
        if (!brickManager.isActivePause)
        {
            foreach (AnimationState state in p_mouseAnimation)
                state.speed = 1.0f;
        }
        currentTweenTime = tweenTimes[(int)currentState];
    }

    /// <summary>
    /// Counts the time under water each unpaused frame, switches to ELECTROCUTE_FALL if the liquid
    /// at the mouse's cell is electric, and kills the mouse by water when the maximum is passed.
    /// </summary>
    IEnumerator UnderwaterCoroutine(float startElapsedTime = 0)
    {
        elapsedTimeUnderWater = startElapsedTime;
        float remainingTime = 0;
        while (isUnderWater)
        {
            S_LiquidElement liquidElement = brickManager.GetLiquidElement(p_IndexPosition);
            if (liquidElement != null && liquidElement.GetIsElectric())
            {
                ChangeState(MouseState.ELECTROCUTE_FALL);
            }
            if(p_pause)
            {
                while (p_pause)
                {
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
            elapsedTimeUnderWater += Time.deltaTime;
            underWaterTimer.PlayAnim((int)elapsedTimeUnderWater);
            // With a maximum of 10, the label reads 1 at 9.5 s and the mouse dies on the first
            // frame past 10 s.
            if (elapsedTimeUnderWater > globalVariables.mouseUnderWaterMaxTime)
            {
                // Clearing the flag ends the loop, so the death below runs only once.
                isUnderWater = false;
                underWaterTimer.PlayAnim(10);
                underWaterSpriteLabel.Text = "0";
                yield return StartCoroutine(WaitForTime(0.3f));
                DieAndIncreaseStats(MouseDeath.BY_WATER, true, true);
            }
            else
            {
                remainingTime = globalVariables.mouseUnderWaterMaxTime - (int)elapsedTimeUnderWater;
                underWaterSpriteLabel.Text = remainingTime.ToString();
            }
        }
    }

    private void ElectrocuteMaterial()
    {
        // Even loop counts show the voltage material and odd ones the normal material for the
        // quality level, so the mouse flashes during the shock.
        if (electrocuteTween.completedLoops % 2 == 0)
        {
            p_mouseRenderer.material = p_mouseVoltageMaterial;
        }
        else
        {
            if (QualitySettings.GetQualityLevel() < 1)
                p_mouseRenderer.material = p_mouseMaterialLow;
            else
                p_mouseRenderer.material = p_mouseMaterial;
        }
    }

    /// <summary>
    /// Shows or hides the exclamation mark; the renderer may be unassigned, which is checked first.
    /// </summary>
    public void MouseInDanger(bool isInDanger)
    {
        if (p_exclamationMarkRenderer)
        {
            p_exclamationMarkRenderer.enabled = isInDanger;
        }
    }

    /// <summary>
    /// A mouse under water never dies from height; otherwise more than mouseKillHeight downward
    /// steps kill it, so with a height of 3 the fourth step is fatal.
    /// </summary>
    protected bool CheckIfDead()
    {
        if (isUnderWater)
        {
            return false;
        }
        else
        {
            if (p_fallCount > globalVariables.mouseKillHeight)
            {
                DieAndIncreaseStats(MouseDeath.BY_HEIGHT, true, true);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds the general kill stat and the stat for the given cause, then removes the mouse through
    /// Die.
    /// </summary>
    public virtual void DieAndIncreaseStats(MouseDeath deathType, bool checkForGameOver = true, bool animateCat = true)
    {
        S_StatsManager sm = S_StatsManager.instance();
        StartCoroutine(sm.IncreaseStat(S_StatsManager.StatTypes.MICE_KILLED, 1, true, false));
        switch (deathType)
        {
            case MouseDeath.BY_ACID:
                sm.StartIncreaseStatCoroutine(S_StatsManager.StatTypes.MICE_KILLED_ACID, 1, true);
                break;
            case MouseDeath.BY_BRICK:
                sm.StartIncreaseStatCoroutine(S_StatsManager.StatTypes.MICE_KILLED_BRICK, 1, true);
                break;
            case MouseDeath.BY_ELECTRIC_BRICK:
                sm.StartIncreaseStatCoroutine(S_StatsManager.StatTypes.MICE_KILLED_ELECTRIC, 1, true);
                break;
            case MouseDeath.BY_EXPLODING_BRICK:
                sm.StartIncreaseStatCoroutine(S_StatsManager.StatTypes.MICE_KILLED_TNT, 1, true);
                break;
            case MouseDeath.BY_HEIGHT:
                sm.StartIncreaseStatCoroutine(S_StatsManager.StatTypes.MICE_KILLED_HEIGHT, 1, true);
                break;
            case MouseDeath.BY_PLAYER:
                sm.StartIncreaseStatCoroutine(S_StatsManager.StatTypes.MICE_KILLED_PLAYER, 1, true);
                break;
            case MouseDeath.BY_RAT:
                sm.StartIncreaseStatCoroutine(S_StatsManager.StatTypes.MICE_KILLED_RAT, 1, true);
                break;
            case MouseDeath.BY_WATER:
                sm.StartIncreaseStatCoroutine(S_StatsManager.StatTypes.MICE_KILLED_WATER, 1, true);
                break;
        }

        Die(checkForGameOver, animateCat);
    }

    public virtual void Die(bool checkForGameOver = true, bool animateCat = true)
    {
        // The death effect is placed half a unit below and half a unit in front of the mouse.
        Instantiate(mouseDeathParticle, p_mouseTransform.position - Vector3.up / 2 + new Vector3(0, 0, 0.5f), Quaternion.identity);
        AudioController.Play(mouseDeathSoundId);

        DestroyObject(checkForGameOver, animateCat);
    }

    /// <summary>
    /// Removes the mouse without stats, effects, game over check or cat animation.
    /// </summary>
    public void Clear()
    {
        StopAllCoroutines();
        DestroyObject(false, false);
    }

    /// <summary>
    /// Final removal path used by both Die and Clear: destroys the labels separately because they
    /// may be detached after a turn, stops coroutines and HOTween tweens, unregisters from the
    /// manager and minimap, then destroys the object.
    /// </summary>
    public virtual void DestroyObject(bool checkForGameOver = true, bool animateCat = true)
    {
        if (p_labelsTransform)
            Destroy(p_labelsTransform.gameObject);
        StopAllCoroutines();
        brickManager.RemoveFromMouseArray(this, checkForGameOver, animateCat);
        HOTween.Kill(p_mouseTransform);
        miniMap.DeleteMouseIcon(p_mouseIcon);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// A mouse counts as having finished once it is heading to or eating the cheese.
    /// </summary>
    public bool HasFinishedLevel()
    {
        if (currentState == MouseState.EAT || currentState == MouseState.MOVE_TO_CHEESE)
            return true;
        else
            return false;
    }

    public void SetIcon(S_GUI_SpriteElement mouseIcon)
    {
        p_mouseIcon = mouseIcon;
    }

    #region getsetters

    public Vector2 GetIndexPosition()
    {
        return p_IndexPosition;
    }

    public void SetIndexPosition(Vector2 newIndexPosition)
    {
        p_IndexPosition = newIndexPosition;
    }

    public bool GetIsUnderWater()
    {
        return isUnderWater;
    }
    public void SetIsUnderWater(bool valueToSet)
    {
        isUnderWater = valueToSet;
    }

    public float GetTimeElapsedUnderWater()
    {
        return elapsedTimeUnderWater;
    }

    public int GetCheesePositionIndex()
    {
        return p_cheesePositionIndex;
    }

    public void ResetFallCount()
    {
        p_fallCount = 0;
    }

    public int GetMovesNumber()
    {
        return p_moves;
    }

    public Vector2 GetDirection()
    {
        return p_direction;
    }

    public int GetFallCount()
    {
        return p_fallCount;
    }

    public MouseState GetCurrentState()
    {
        return currentState;
    }

    public float GetTweenCompletion()
    {
        return tweenCompletition;
    }

    /// <summary>
    /// Values captured at the start of the current tween, before the index advanced.
    /// </summary>
    public Vector2 GetIndexBeforeTween()
    {
        return indexAtTweenBeginning;
    }

    public Vector2 GetDirectionBeforeTween()
    {
        return directionAtTweenBeginning;
    }

    /// <summary>
    /// Lets outside code move the tween progress; a value of 1 or more ends the running tween loop
    /// at its next check.
    /// </summary>
    public void SetTweenCompletion(float tweenCompletion)
    {
        tweenCompletition = tweenCompletion;
    }

    public float GetTimeToJumpOffReel()
    {
        return currentStateDelayElapsedTime;
    }

    public S_Cheese GetCheeseScript()
    {
        return cheeseScript;
    }

    /// <summary>
    /// Idling is allowed only when not under water and the danger marker is hidden.
    /// </summary>
    public bool IsIdlePossible()
    {
        return !(isUnderWater || p_exclamationMarkRenderer.enabled);
    }
    #endregion
}
