/*
 * Lets a food object be picked up and moved by touch around a tool. OnTouchPress or TakeTouch
 * assigns the drag touch, and a second press becomes the pinch touch. While a touch is held,
 * Update eases curDragPos toward the touch point on the tool's height, clamped to half the tool
 * radius, and times a still press away from the tray as a long press. OnTouch waits for the held
 * touch's release and then calls ReleaseTouch. ReleaseTouch clears touch state, stores floatPos,
 * clears the tray's selected liquid and picks the object's layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class TulFoodDrag : MonoBehaviour
{
    public MTouch touch;

    private MTouch pinchTouch;

    private float timeSinceTouch;

    private Transform trans;

    private TulFoodGameObject foodGo;

    private Collider col;

    private int attachFrames;

    [HideInInspector]
    public bool ignoreAttaching;

    private EumsikJojulja EumsikJojulja;

    private float currentLiftOffset;

    private LiquidFoodInstance firstTouchFoodInstance;

    private Vector3 firstTouchPos;

    private bool waitingTouch;

    private bool ignoreLifting;

    public Vector3 curDragPos;

    private bool attachToCenter = true;

    private float touchToPinchBaseDistance;

    private float DepthToCamera;

    private float toolGroundDepth;

    public bool isToolFoodDraging = true;

    public bool isDragging;

    public bool cutted;

    private Vector3 longPressStackPos;
    private float longPressTime;
    private bool longPressing;

    private void Awake()
    {
    }

    private void Start()
    {
        this.trans = base.transform;
        this.curDragPos = this.trans.position;
        this.col = base.GetComponent<BoxCollider>();
        this.foodGo = base.GetComponent<TulFoodGameObject>();
        this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch), TouchWoosun.FOOD);
        // When GiguJojulja exists, GroundDepth replaces this camera distance.
        this.DepthToCamera = (this.trans.position - GameCamera.Instance.transform.position).magnitude;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            float groundDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
            DepthToCamera = groundDepth;
        }
    }

    public void OnTouch(List<MTouch> touches)
    {
        // Only the release of the touch this object holds matters. It resets ignoreAttaching and
        // the attach counter, then releases without giving the touch back.
        if (!(this.touch == null) && this.touch.State == MTouchState.Release)
        {
            if (this.foodGo.attaching && !this.ignoreAttaching)
            {
            }
            this.ignoreAttaching = false;
            this.StopAttaching();
            this.ReleaseTouch(false);
        }
    }

    public void OnTouchPress(MTouch touch, Collider collider)
    {
        // Without a TulFoodGameObject, presses are ignored.
        if (this.foodGo == null)
        {
            return;
        }
        if (this.touch == null)
        {
            this.touch = touch;
            this.timeSinceTouch = 0f;
            touch.Used = true;
            touch.UserData = base.GetComponent<EumsikMulchae>();
            this.isDragging = false;
            this.curDragPos = this.trans.position;
        }
        else
        {
            // Only two touches are tracked, and any third press is ignored.
            if (this.pinchTouch != null)
            {
                return;
            }
            Vector3 oldPos = this.touch.ScreenPositionAtDepthOnPlane(0f);
            this.pinchTouch = touch;
            this.pinchTouch.Used = true;
            // Both points are turned into Vector2 values, which drops z, so the distance uses x
            // and y only.
            this.touchToPinchBaseDistance = Vector2.Distance(oldPos, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.GroundDepth : 0f));
        }
    }

    public bool Dragging()
    {
        return !(this.touch == null);
    }

    private void Update()
    {
        if (this.touch != null)
        {
            float lastTimeTouch = this.timeSinceTouch;
            this.timeSinceTouch += Time.deltaTime;
            // This fires once, on the frame timeSinceTouch crosses LiftingDelay, and resets the
            // lift offset.
            if (lastTimeTouch <= this.EumsikJojulja.LiftingDelay && this.timeSinceTouch >= this.EumsikJojulja.LiftingDelay)
            {
                Vector3 temp = this.touch.ScreenPositionAtDepthOnPlane(0f);
                this.currentLiftOffset = 0f;
            }
            // Without GiguJojulja, neither drag following nor long-press timing runs.
            if (Singleton<GiguJojulja>.Instance == null)
            {
                return;
            }
            if (isToolFoodDraging)
            {
                // The touch is projected onto a horizontal plane at the tool's height, then raised
                // by 0.03.
                Vector3 pos = this.touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0f, 0.03f, 0f);
                Vector2 toolPos = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
                Vector2 targetPos = Maegae2.NewY(pos);
                Vector2 dirVec = targetPos - toolPos;
                float toolRadius = Singleton<GiguJojulja>.Instance.toolRadius;
                float targetDist = dirVec.magnitude;
                float targetInRadius = toolRadius * 0.5f;
                // A point outside half the tool radius is pulled back along its direction to sit
                // exactly on that circle. For example, toolRadius 0.4 and distance 0.5 move it
                // back by 0.3, to 0.2. The two components are written back into x and z.
                if (targetDist > targetInRadius)
                {
                    Vector2 dirInRadius = dirVec / targetDist * (targetDist - targetInRadius);
                    targetPos -= dirInRadius;
                    pos = new Vector3(targetPos.x, pos.y, targetPos.y);
                }
                // The step is tied to fixedDeltaTime, not frame time. With a fixedDeltaTime of
                // 0.02, each frame closes 20 percent of the gap.
                this.curDragPos = Vector3.Lerp(this.curDragPos, pos, Time.fixedDeltaTime * 10f);
            }
            Vector3 curScreenPos = this.touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0f, 0.03f, 0f);
            RaycastHit hit;
            // The timer builds only while the point moves less than 0.005 per frame and the ray
            // misses the tray. Any larger move resets it, and after 1 second longPressing latches
            // until release.
            if ((longPressStackPos - curScreenPos).magnitude < 0.005f && !longPressing && !Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
            {
                longPressTime += Time.deltaTime;
                if (longPressTime > 1f)
                {
                    longPressing = true;
                    StartFoolDrag();
                }
            }
            else
            {
                longPressTime = 0f;
            }
            longPressStackPos = curScreenPos;
        }
    }

    private void OnPinch()
    {
        this.ignoreAttaching = true;
    }

    /// <summary>
    /// Other code uses this to hand over a touch, which is tagged with the food object. With
    /// connectToCenter false, the press point at ground depth is stored and lifting is skipped.
    /// </summary>
    public void TakeTouch(MTouch touch, bool connectToCenter = true)
    {
        if (touch == null)
        {
            return;
        }
        this.touch = touch;
        this.timeSinceTouch = 0f;
        if (this.foodGo == null)
        {
            this.foodGo = base.GetComponent<TulFoodGameObject>();
        }
        if (this.foodGo == null)
        {
            return;
        }
        this.waitingTouch = true;
        this.attachToCenter = connectToCenter;
        touch.UserData = this.foodGo;
        if (connectToCenter)
        {
            return;
        }
        this.firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth);
        this.ignoreLifting = true;
    }

    public void ReleaseTouch(bool forget = false)
    {
        // Once a drag with GiguJojulja present is released, the tool-follow block in Update stays
        // off for later touches.
        if (isToolFoodDraging)
        {
            foodGo.playAnim();
        }
        if (Singleton<GiguJojulja>.Instance != null)
        {
            isToolFoodDraging = false;
        }
        if (this.foodGo == null)
        {
            return;
        }
        // When forget is true, the touch is handed back unused so other handlers can claim it.
        if (this.touch != null && forget)
        {
            this.touch.UserData = null;
            this.touch.Used = false;
        }
        this.touch = null;
        this.pinchTouch = null;
        this.firstTouchFoodInstance = null;
        this.ignoreLifting = false;
        // isDragging is set true on release and false on press.
        this.isDragging = true;
        this.longPressing = false;
        this.foodGo.floatPos = this.trans.position;
        Singleton<SunbanJojulja>.Instance.selLiquid = null;
        // The layer depends on whether GiguJojulja exists.
        if (Singleton<GiguJojulja>.Instance == null)
        {
            base.gameObject.layer = 11;
        }
        else
        {
            base.gameObject.layer = 13;
        }
    }

    public bool IsTouching()
    {
        return !(this.touch == null);
    }

    public bool HasAllTouches()
    {
        // Both the drag touch and a pinch touch must be held.
        return this.touch != null && this.pinchTouch != null;
    }

    private void StopAttaching()
    {
        this.attachFrames = 0;
    }

    public void StartFoolDrag()
    {
    }
}
