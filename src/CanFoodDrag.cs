/*
 * Turns a primary touch, plus an optional second pinch touch, into a smoothed drag target for a
 * can food object. OnTouchPress claims touches. Update steers curDragPos toward the touch point,
 * held within half the GiguJojulja toolRadius of its tool, and also counts a long press. The
 * OnTouch delegate registered in Start calls ReleaseTouch once the held touch reaches Release.
 * CanFoodGameObject reads curDragPos and isDragging on each physics step to place the object.
 */
using System.Collections.Generic;

using UnityEngine;

public class CanFoodDrag : MonoBehaviour
{
    /// <summary>
    /// Primary touch; null means nothing is held, which is what Dragging and IsTouching report.
    /// </summary>
    public MTouch touch;
    /// <summary>
    /// Second touch, taken only while the primary one is held; ReleaseTouch clears both together.
    /// </summary>
    private MTouch pinchTouch;

    /// <summary>
    /// Seconds since the current touch was claimed; it is reset whenever a touch is taken and
    /// compared with EumsikJojulja.LiftingDelay in Update.
    /// </summary>
    private float timeSinceTouch = 0;
    private Transform trans;

    private bool attachToCenter = true;

    private CanFoodGameObject foodGo;
    private Collider col;
    int attachFrames;
    [HideInInspector]
    public bool ignoreAttaching;
    private EumsikJojulja EumsikJojulja;
    private float currentLiftOffset;
    private LiquidFoodInstance firstTouchFoodInstance;
    /// <summary>
    /// Starts true. While set, Update steers curDragPos and ReleaseTouch plays the fill animation;
    /// ReleaseTouch clears it only when a GiguJojulja instance exists.
    /// </summary>
    public bool isToolFoodDraging = true;
    private Vector3 firstTouchPos;
    private bool waitingTouch = false;
    private bool ignoreLifting = false;
    /// <summary>
    /// Smoothed world-space drag target read by CanFoodGameObject.FixedUpdate; it starts at the
    /// object's own position.
    /// </summary>
    public Vector3 curDragPos;
    private float touchToPinchBaseDistance;
    private float DepthToCamera;
    private float toolGroundDepth;

    /// <summary>
    /// Set false when a touch is claimed and true by ReleaseTouch; once true, CanFoodGameObject
    /// moves the object toward the toolGigu instead of curDragPos.
    /// </summary>
    public bool isDragging = false;

    public bool cutted = false;


    void Awake()
    {

    }

    void Start()
    {
        trans = transform;
        curDragPos = trans.position;
        col = GetComponent<BoxCollider>();
        foodGo = GetComponent<CanFoodGameObject>();
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        // 음식에 대한 전체 터치
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);
        // Starts as the straight-line distance from the GameCamera, then is replaced by
        // GroundDepth when a GiguJojulja instance exists.
        DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            float depth = Singleton<GiguJojulja>.Instance.GroundDepth;
            DepthToCamera = depth;
        }
    }

    /// <summary>
    /// Acts only once the held touch is in Release. It releases with forget false, so the touch
    /// keeps its Used flag and UserData.
    /// </summary>
    public void OnTouch(List<MTouch> touches)
    {
        if (touch == null || touch.State != MTouchState.Release)
        {
            return;
        }

        if (foodGo.attaching && !ignoreAttaching)
        {
        }

        // Reset on every release, so a flag set by OnPinch or IgnoreAttaching lasts only for the
        // current hold.
        ignoreAttaching = false;
        StopAttaching();
        ReleaseTouch();
    }

    /// <summary>
    /// The first press becomes the primary touch, with this object's EumsikMulchae as UserData. A
    /// second press becomes the pinch touch, and later presses are ignored.
    /// </summary>
    public void OnTouchPress(MTouch touch, Collider collider)
    {
        if (foodGo == null)
        {            return;
        }
        if (this.touch == null)
        {
            this.touch = touch;
            timeSinceTouch = 0;
            touch.Used = true;
            touch.UserData = GetComponent<EumsikMulchae>();
            isDragging = false;
            curDragPos = trans.position;
        }
        else if (pinchTouch == null)
        {
            // The two points use different depths: 0 for the primary touch and GroundDepth for the
            // pinch touch. Vector2.Distance drops z from both.
            Vector3 oldPos = this.touch.ScreenPositionAtDepthOnPlane(0f);
            pinchTouch = touch;
            pinchTouch.Used = true;
            touchToPinchBaseDistance = Vector2.Distance(oldPos, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.GroundDepth : 0f));
        }
        return;
    }

    public bool Dragging()
    {
        return touch != null;
    }

    void Update()
    {
        if (touch != null)
        {
            float lastTimeTouch = timeSinceTouch;
            timeSinceTouch += Time.deltaTime;

            // True on one frame only, the one where elapsed time crosses LiftingDelay. With a
            // delay of 0.3 and frames at 0.28 then 0.31, it fires at 0.31 and never again for this
            // touch.
            if (lastTimeTouch <= EumsikJojulja.LiftingDelay && timeSinceTouch >= EumsikJojulja.LiftingDelay)
            {
                Vector3 temp = touch.ScreenPositionAtDepthOnPlane(0);
                currentLiftOffset = 0;
            }
            // Steering and long-press detection need the GiguJojulja tool, so without it only the
            // timer advances.
            if (Singleton<GiguJojulja>.Instance == null)
                return;
            if (isToolFoodDraging)
            {
                Vector3 pos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0f, 0.03f, 0f);

                Vector2 toolPos = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
                Vector2 targetPos = Maegae2.NewY(pos);
                Vector2 dirVec = targetPos - toolPos;

                float toolRadius = Singleton<GiguJojulja>.Instance.toolRadius;
                float targetDist = dirVec.magnitude;

                // Pulls the target back to half the toolRadius from the tool. With radius 0.2 and
                // a touch 0.25 away, it moves 0.15 inward and ends 0.1 away; points already inside
                // are kept.
                float targetInRadius = toolRadius * 0.5f;

                if (targetDist > targetInRadius)
                {
                    Vector2 dirInRadius = dirVec / targetDist * (targetDist - targetInRadius);
                    targetPos -= dirInRadius;

                    pos = new Vector3(targetPos.x, pos.y, targetPos.y);
                }
                // The blend uses fixedDeltaTime, so the fraction per Update does not depend on
                // frame time: with 0.02 it closes 20% of the gap each frame.
                curDragPos = Vector3.Lerp(curDragPos, pos, Time.fixedDeltaTime * 10);
            }

            // 음식물이 원래 위치에서 0.005 이하로만 움직일 때
            Vector3 curScreenPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0f, 0.03f, 0f);
            RaycastHit hit;
            // The timer grows while the point moves under 0.005 between frames, no long press is
            // active and the touch ray misses the SunbanJojulja tray. Past one second it sets
            // longPressing and calls StartFoolDrag; any other frame resets the timer.
            if ((longPressStackPos - curScreenPos).magnitude < 0.005f
                && !longPressing && !Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
            {
                longPressTime += Time.deltaTime;
                if (longPressTime > 1.0f)
                {
                    longPressing = true;
                    StartFoolDrag();
                }
            }
            else
            {
                longPressTime = 0;
            }
            // Saved each frame, so the next frame compares against this one rather than the first
            // press point.
            longPressStackPos = curScreenPos;
        }
    }

    void OnPinch()
    {
        ignoreAttaching = true;
    }


    /// <summary>
    /// The touch is stored before the component lookup, so it stays held even if no
    /// CanFoodGameObject is found. With connectToCenter false, it reads GroundDepth, which needs a
    /// GiguJojulja instance.
    /// </summary>
    public void TakeTouch(MTouch touch, bool connectToCenter = true)
    {
        if (touch == null)
        {
            return;
        }
        this.touch = touch;
        timeSinceTouch = 0;
        if (foodGo == null)
        {
            foodGo = GetComponent<CanFoodGameObject>();
        }
        if (foodGo == null)
        {
            return;
        }
        waitingTouch = true;
        attachToCenter = connectToCenter;
        touch.UserData = foodGo;
        if (connectToCenter == false)
        {
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth);
            ignoreLifting = true;
        }
    }

    /// <summary>
    /// Plays the fill animation only while isToolFoodDraging is still set; in a scene with a
    /// GiguJojulja, a second release therefore does not replay it.
    /// </summary>
    public void ReleaseTouch(bool forget = false)
    {
        if (isToolFoodDraging)
        {
            foodGo.playAnim();
        }

        if (Singleton<GiguJojulja>.Instance != null)
        {
           
            isToolFoodDraging = false;
        }
        if (foodGo == null)
        {
            return;
        }
        // Only with forget true is the touch handed back by clearing Used and UserData.
        if (touch != null && forget == true)
        {
            touch.UserData = null;
            touch.Used = false;
        }
        touch = null;
        pinchTouch = null;
        firstTouchFoodInstance = null;
        ignoreLifting = false;
        isDragging = true;
        longPressing = false;
        // floatPos restarts from the current position, so the move toward the toolGigu begins
        // where the object is.
        foodGo.floatPos = trans.position;
        Singleton<SunbanJojulja>.Instance.selLiquid = null;

        if (Singleton<GiguJojulja>.Instance == null)
        {
            gameObject.layer = 11;
        }
        else
        {
            gameObject.layer = 13;
        }

    }

    public bool IsTouching()
    {
        return touch != null;
    }

    /// <summary>
    /// True only while both the primary and the pinch touch are held.
    /// </summary>
    public bool HasAllTouches()
    {
        return touch != null && pinchTouch != null;
    }

    void StopAttaching()
    {
        attachFrames = 0;
    }

    
    /// <summary>
    /// Long-press state shared by Update and ReleaseTouch. longPressStackPos holds the previous
    /// frame's point, and longPressing blocks a second trigger until ReleaseTouch clears it.
    /// </summary>
    bool longPressing = false;
    float longPressTime = 0.0f;
    Vector3 longPressStackPos; 
    public void StartFoolDrag()
    {
    }
}
