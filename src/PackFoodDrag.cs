/*
 * Turns touches into movement for a packed food. OnTouchPress claims the first touch and treats a
 * second one as pinchTouch. Update steers curDragPos toward the touch on the tool's height plane,
 * keeping it within 30% of the tool radius of the tool center. When OnTouch sees the held touch
 * released, it calls ReleaseTouch. On the first release, while isToolFoodDraging is still true,
 * ReleaseTouch asks PackedFoodGameObject to pour. It then clears the touches and sets isDragging,
 * which switches that object's FixedUpdate to drifting beside the tool.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackFoodDrag : MonoBehaviour
{
    /// <summary>
    /// Primary touch. Null means nothing holds this food, and both Dragging and IsTouching test it.
    /// </summary>
    public MTouch touch;
    private MTouch pinchTouch;

    private float timeSinceTouch;

    private Transform trans;
    private PackedFoodGameObject foodGo;
    private Collider col;

    private int attachFrames;

    [HideInInspector]
    public bool ignoreAttaching;

    private bool attachToCenter = true;

    private EumsikJojulja EumsikJojulja;

    /// <summary>
    /// Starts true. The first ReleaseTouch pours and, when a GiguJojulja exists, clears this flag
    /// so later releases do not pour again.
    /// </summary>
    public bool isToolFoodDraging = true;

    private float currentLiftOffset = 0;

    private LiquidFoodInstance firstTouchFoodInstance;

    private Vector3 firstTouchPos;

    private bool waitingTouch;

    private bool ignoreLifting;

    /// <summary>
    /// Current position being dragged to.
    /// </summary>
    public Vector3 curDragPos;

    private float touchToPinchBaseDistance;

    /// <summary>
    /// Measured from the camera in Start, then replaced by the tool's GroundDepth when a
    /// GiguJojulja exists.
    /// </summary>
    private float DepthToCamera;
    private float toolGroundDepth;
    /// <summary>
    /// Set false when OnTouchPress claims a touch and true by ReleaseTouch. PackedFoodGameObject
    /// reads it to pick its movement mode.
    /// </summary>
    public bool isDragging = false;
    public bool cutted= false;

    /// <summary>
    /// Last frame's touch point and the time it has stayed still, used to detect a long press.
    /// </summary>
    private Vector3 longPressStackPos;
    private float longPressTime = 0;
    private bool longPressing = false;

    void Awake()
    {
      
    }

    // Use this for initialization
    void Start()
    {
        trans = transform;
        curDragPos = trans.position;

        col = GetComponent<BoxCollider>();
        foodGo = GetComponent<PackedFoodGameObject>();

        EumsikJojulja = EumsikJojulja.Instance;

        // Touches reach OnTouch through TouchSystem at FOOD priority.
        TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);

        DepthToCamera = (trans.position - GameCamera.Instance.transform.position).magnitude;

		if (GiguJojulja.Instance != null) {
			float calculatedDepth = GiguJojulja.Instance.GroundDepth;

			DepthToCamera = calculatedDepth;
		}
    }
    /// <summary>
    /// Acts only when the touch this food holds reaches Release. Every other touch event is ignored
    /// here.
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

        // Cleared so the next grab starts with attaching allowed again.
        ignoreAttaching = false;

        StopAttaching();
        ReleaseTouch();
    }

    /// <summary>
    /// The first touch becomes the drag touch and the second becomes the pinch touch. Any further
    /// touch is ignored while both are held.
    /// </summary>
    public void OnTouchPress(MTouch touch, Collider collider)
    {
        if (foodGo == null)
        {
            return;
        }

        if (this.touch == null)
        {
            this.touch = touch;
            timeSinceTouch = 0;
            touch.Used = true;
            // Marks the touch as consumed and tags it with this food's EumsikMulchae, so other
            // handlers can see who owns it.
            touch.UserData = GetComponent<EumsikMulchae>();

            isDragging = false;

            // Restarting from the current position stops the first Lerp in Update from pulling the
            // pack toward a stale target.
            curDragPos= trans.position;
        }
        else
        {
            if (pinchTouch != null)
            {
                return;
            }

            Vector3 screen = this.touch.ScreenPositionAtDepthOnPlane(0);

            pinchTouch = touch;
            pinchTouch.Used = true;

            // Baseline distance between the first finger projected at depth 0 and the second at
            // ground depth (0 without a tool).
            touchToPinchBaseDistance = Vector2.Distance(screen, touch.ScreenPositionAtDepthOnPlane(GiguJojulja.Instance != null ? GiguJojulja.Instance.GroundDepth : 0f));
        }
    }

    public bool Dragging()
    {
        return touch != null;
    }

    // Update is called once per frame
    void Update()
    {
        if (touch != null)
        {


            float lastStateTime = timeSinceTouch;
            timeSinceTouch += Time.deltaTime;

      

            // Fires exactly once, on the frame timeSinceTouch crosses LiftingDelay. For a delay of
            // 0.3, a step from 0.28 to 0.31 triggers it and later frames do not.
            if (lastStateTime <= EumsikJojulja.LiftingDelay && timeSinceTouch >= EumsikJojulja.LiftingDelay)
            {

                Vector3 touchScreenPos = touch.ScreenPositionAtDepthOnPlane(0);





                currentLiftOffset = 0;
            }
			if (GiguJojulja.Instance == null) {
				return;
			}
            //Changing Position
            if(isToolFoodDraging == true)
            {
                // Projects the touch onto the horizontal plane at the tool's height, plus 0.03
                // above it.
                Vector3 touchScreenPos = touch.ScreenPositionAtCPosOnPlaneY(GiguJojulja.Instance.tool.position) + new Vector3(0, 0.03f, 0);
                Vector2 giguScreenPos = GiguJojulja.Instance.tool.position.NewY();
                Vector2 food2d = touchScreenPos.NewY();
                Vector2 diff = food2d - giguScreenPos;
                float length = GiguJojulja.Instance.toolRadius;
                float l = diff.magnitude;
                // Keeps the target within 30% of the tool radius of the tool center. For a radius
                // of 0.2 the limit is 0.06, so a touch 0.1 away is pulled back by 0.04 along the
                // same direction.
                float overhead = (length * 0.3f);
                if (l > overhead)
                {
                    Vector2 n = diff.normalized;
                    Vector2 eps = n * (l - overhead);
                    food2d = food2d - eps;
                    touchScreenPos = new Vector3(food2d.x, touchScreenPos.y, food2d.y);
                }


                // The factor uses the fixed step, not the frame time. With the default 0.02 step
                // it is 0.2, so curDragPos closes 20% of the gap every rendered frame whatever the
                // frame rate.
                curDragPos = Vector3.Lerp(curDragPos, touchScreenPos, Time.fixedDeltaTime * 10);

               
            }
            ///////////////////////
            //long Press To FoodTool
            ///////////////////////
            Vector3 tgPos = touch.ScreenPositionAtCPosOnPlaneY(GiguJojulja.Instance.tool.position) + new Vector3(0, 0.03f, 0);
            RaycastHit hit;
            // Counts time only while the touch moves less than 0.005 between frames and is not
            // over the tray collider. Any larger move resets the count.
            if ((longPressStackPos - tgPos).magnitude < 0.005f && !longPressing && !SunbanJojulja.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
            {
                longPressTime += Time.deltaTime;
                // After more than one second held still, StartFoolDrag runs once. It cannot run
                // again until ReleaseTouch clears longPressing.
                if (longPressTime > 1)
                {
                    longPressing = true;
                    StartFoolDrag();
                }
            }
            else
            {
                longPressTime = 0;
            }
            longPressStackPos = tgPos;
        }


    }

    private void OnPinch()
    {
        ignoreAttaching = true;
    }

    /// <summary>
    /// Hands an existing touch to this food. With connectToCenter true it returns early. Otherwise
    /// it records where the touch met the ground plane and suppresses lifting.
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
            foodGo = GetComponent<PackedFoodGameObject>();
        }

        if (foodGo == null)
        {
            return;
        }



        waitingTouch = true;
        attachToCenter = connectToCenter;
        touch.UserData = foodGo;

        if (connectToCenter)
        {
            return;
        }

        firstTouchPos = touch.ScreenPositionAtDepthOnPlane(GiguJojulja.Instance.GroundDepth);
        ignoreLifting = true;
    }

    /// <summary>
    /// Passing forget returns the touch to the system by clearing UserData and Used. Without forget
    /// the touch stays marked as used.
    /// </summary>
    public void ReleaseTouch(bool forget = false)
    {
        if(isToolFoodDraging == true)
        {
            foodGo.playAnim();
            
        }

        if (GiguJojulja.Instance != null)
        {
            isToolFoodDraging = false;
        }

        if (foodGo == null)
        {
            return;
        }

        if (touch != null && forget)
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

        // Syncs floatPos so the release drift in PackedFoodGameObject starts from where the pack
        // is now.
        foodGo.floatPos = trans.position;

        SunbanJojulja.Instance.selLiquid = null;

        // The layer depends on whether a tool is present.
        if (GiguJojulja.Instance == null)
            gameObject.layer = 11;
        else
        gameObject.layer = 13;



    }

    public bool IsTouching()
    {
        return touch != null;
    }

    /// <summary>
    /// True only while both the drag touch and the pinch touch are held.
    /// </summary>
    public bool HasAllTouches()
    {
        return touch != null && pinchTouch != null;
    }

    private void StopAttaching()
    {
        attachFrames = 0;
    }

    public void StartFoolDrag()
    {
    }
}
