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
        this.DepthToCamera = (this.trans.position - GameCamera.Instance.transform.position).magnitude;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            float groundDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
            DepthToCamera = groundDepth;
        }
    }

    public void OnTouch(List<MTouch> touches)
    {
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
            if (this.pinchTouch != null)
            {
                return;
            }
            Vector3 a = this.touch.ScreenPositionAtDepthOnPlane(0f);
            this.pinchTouch = touch;
            this.pinchTouch.Used = true;
            this.touchToPinchBaseDistance = Vector2.Distance(a, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.GroundDepth : 0f));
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
            float num = this.timeSinceTouch;
            this.timeSinceTouch += Time.deltaTime;
            if (num <= this.EumsikJojulja.LiftingDelay && this.timeSinceTouch >= this.EumsikJojulja.LiftingDelay)
            {
                Vector3 a = this.touch.ScreenPositionAtDepthOnPlane(0f);
                this.currentLiftOffset = 0f;
            }
            if (Singleton<GiguJojulja>.Instance == null)
            {
                return;
            }
            if (isToolFoodDraging)
            {
                Vector3 vector = this.touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0f, 0.03f, 0f);
                Vector2 v = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
                Vector2 vector2 = Maegae2.NewY(vector);
                Vector2 vector3 = vector2 - v;
                float toolRadius = Singleton<GiguJojulja>.Instance.toolRadius;
                float magnitude = vector3.magnitude;
                float num2 = toolRadius * 0.5f;
                if (magnitude > num2)
                {
                    Vector2 b = vector3 / magnitude * (magnitude - num2);
                    vector2 -= b;
                    vector = new Vector3(vector2.x, vector.y, vector2.y);
                }
                this.curDragPos = Vector3.Lerp(this.curDragPos, vector, Time.fixedDeltaTime * 10f);
            }
            Vector3 v2 = this.touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0f, 0.03f, 0f);
            RaycastHit raycastHit;
            if ((longPressStackPos - v2).magnitude < 0.005f && !longPressing && !Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out raycastHit, 1000f))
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
            longPressStackPos = v2;
        }
    }

    private void OnPinch()
    {
        this.ignoreAttaching = true;
    }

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
        if (this.touch != null && forget)
        {
            this.touch.UserData = null;
            this.touch.Used = false;
        }
        this.touch = null;
        this.pinchTouch = null;
        this.firstTouchFoodInstance = null;
        this.ignoreLifting = false;
        this.isDragging = true;
        this.longPressing = false;
        this.foodGo.floatPos = this.trans.position;
        Singleton<SunbanJojulja>.Instance.selLiquid = null;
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
