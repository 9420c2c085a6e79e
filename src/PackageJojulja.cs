/*
 * Runs a packaging machine station driven by touch. OnTouch tracks one touch each for a joystick
 * and for two buttons, and each is cleared when it is released. Button A moves a rail one slot
 * forward and button B moves it one slot back, over four slots. Dragging the joystick lowers the
 * top geometry. A full drag with food on the table starts Close, which spawns a package into the
 * current slot if that slot is empty and starts a timed animation. Update eases the joystick,
 * button and rail positions and runs that animation. Start registers the touch handler and the
 * food-spawn event, and OnDestroy removes both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PackageJojulja : Singleton<PackageJojulja>
{
    public Transform SlotA;
    public Transform SlotB;
    public Transform SlotC;
    public Transform SlotD;
    EumsikJojulja EumsikJojulja;

    public GameObject topGeo;
    public Vector3 topGeoOriginPos;
    public GameObject joyStick;
    /// <summary>
    /// joyStickLen is not read anywhere in this class.
    /// </summary>
    float joyStickLen = 25f;
    float JoyStickPosY;
    Vector3 JoyStickOriginPos;
    public Collider JoyStickCollider;
    float touchDeltaDist;

    MTouch joystickTouch;
    MTouch closeTouch;

    Vector2 firstPrePos;
    Vector2 prePos;

    bool isGeoMoved;

    public bool isClosed;
    /// <summary>
    /// Seconds the closed animation runs before CookFinised reopens the machine.
    /// </summary>
    float CookingDuration = 0.7f;

    float CookingTime;

    MTouch touch;
    public Collider ButtonCollider;
    public bool isButtonPshd;

    float buttonTargetZ;
    public Transform button;

    MTouch touchB;
    public Collider ButtonColliderB;
    public bool isButtonPshdB;

    float buttonTargetZB;
    public Transform buttonB;

    float pshdPosY;
    float origPosY;

    public GameObject railGeo;
    private float curRailPosZ;
    private float targetRailPosZ;

    /// <summary>
    /// Current slot index, kept between 0 and 3 by RailMoveUp and RailMoveDown; it selects SlotA to
    /// SlotD.
    /// </summary>
    int curIdx;
    bool isAnimationRunning;

    public GameObject packageGeo;

    public Texture targetTex;

    public GameObject smallRotator;
    public GameObject tape;
    public GameObject topRotator;

    private void Start()
    {
        Singleton<BottomSunbanJojulja>.Instance.SetItems(2);

        isButtonPshd = isButtonPshdB= false;

        origPosY = button.localPosition.y;
        // Pressed height is 5 mm below rest; button B also uses these heights, which are measured
        // from button A.
        pshdPosY = origPosY - 0.005f;

        JoyStickOriginPos = joyStick.transform.position;
        topGeoOriginPos = topGeo.transform.localPosition;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch), TouchWoosun.TOOL);

        EumsikJojulja = Singleton<EumsikJojulja>.Instance;

        EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;

        // The value -1 means no automatic import; otherwise tray food is spawned and its drags are
        // released after the frame ends.
        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }
    }

    private void OnFoodGameObjectSpawned(EumsikMulchae fgo)
    {
    }

    private void OnTouch(List<MTouch> touches)
    {
        if (joystickTouch == null)
        {
            this.joystickTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(JoyStickTouchFilter), false);
            if (this.joystickTouch != null)
            {
                // A press already marked Used is dropped, and the early return also skips the
                // button checks for this call.
                if (this.joystickTouch.Used)
                {
                    this.joystickTouch = null;
                    return;
                }
                this.firstPrePos = this.joystickTouch.Position;
            }
        } else if (this.joystickTouch.State == MTouchState.Release)
        {
            this.joystickTouch = null;
        }

        if (touch == null)
        {
            this.touch = TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(ButtonTouchFilter), false);
            if (this.touch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.DeepFryerButtonClick, 1f, -1f);
                isButtonPshd = true;

                // Each new press moves the rail by only one slot; holding the button does nothing
                // more until it is released.
                RailMoveUp();
            }
        }
        else if (this.touch.State == MTouchState.Release)
        {
            isButtonPshd = false;
            this.touch = null;
        }

        if (touchB == null)
        {
            this.touchB= TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(ButtonBTouchFilter), false);
            if (this.touchB != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.DeepFryerButtonClick, 1f, -1f);
                isButtonPshdB = true;

                RailMoveDown();
            }
        }
        else
        {
            if (this.touchB.State != MTouchState.Release)
            {
                return;
            }
            isButtonPshdB= false;
            this.touchB= null;
        }
    }

    bool ButtonTouchFilter(MTouch MTouch)
    {
        RaycastHit raycastHit;
        return ButtonCollider.Raycast(MTouch.ToRay(), out raycastHit, 1000f);
    }

    bool ButtonBTouchFilter(MTouch MTouch)
    {
        RaycastHit raycastHit;
        return ButtonColliderB.Raycast(MTouch.ToRay(), out raycastHit, 1000f);
    }

    bool JoyStickTouchFilter(MTouch MTouch)
    {
        RaycastHit raycastHit;
        return JoyStickCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out raycastHit, 1000f);
    }




    private void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch));
        }
        EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
    }

    void RailMoveUp()
    {
        // Stops at slot 3; the target offset is 0.027 per slot, so slot 2 gives 0.054.
        if (curIdx + 1 < 4)
        {
            curIdx++;
            targetRailPosZ = 0.027f * curIdx;
        }
    }
    void RailMoveDown()
    {
        // Stops at slot 0, the rest position of the rail.
        if (curIdx - 1 > -1)
        {
            curIdx--;
            targetRailPosZ = 0.027f * curIdx;
        }
    }

    void Update()
    {
        if (joystickTouch == null)
        {
            // With no joystick touch, the top returns toward its original local height.
            JoyStickPosY = Mathf.Lerp(JoyStickPosY, topGeoOriginPos.y, Time.deltaTime * 5f);
        }
        else if (joystickTouch.State == MTouchState.Hold)
        {
            Vector2 origScreenP = Vector2.zero;
            origScreenP = Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStick.transform.position);

            // A downward drag gives a positive delta, and the Abs below makes an upward drag count
            // the same way.
            this.touchDeltaDist = this.firstPrePos.y - this.joystickTouch.Position.y;
            Vector2 screenP = (this.joystickTouch.Position - this.prePos).normalized;

            // Caps the drag at a seventh of the screen height, for example about 154 px on a 1080
            // px screen.
            if (touchDeltaDist > Screen.height / (7f))
            {
                touchDeltaDist = Screen.height / (7f);
            }
            
            // Zero drag maps to 0.00454 and the capped drag maps to -0.00143, the fully pressed
            // position.
            JoyStickPosY = MathHelperDonut.Remap(Mathf.Abs(touchDeltaDist), 0, Screen.height / (7f), 0.00454f, -0.00143f);
            this.prePos = this.joystickTouch.Position;
        }

        // The threshold sits just above the full-press value, so only a near-full drag closes the
        // machine. isGeoMoved stops repeated closes until the joystick rises back above 0.0045.
        if (JoyStickPosY< -0.00142f && !isGeoMoved && EumsikJojulja.tableFood.Count != 0)
        {
            isGeoMoved = true;
            StartCoroutine(Close());
        }

        if (JoyStickPosY > 0.0045f)
        {
            isGeoMoved = false;
        }

        if (isClosed)
        {
            // Holds the top in its closed position for the whole animation, whatever the joystick
            // is doing.
            JoyStickPosY = -0.00142f;
            CookingTime += Time.deltaTime;
            if (curIdx == 0)
            {
                // Spins the current slot's first child about X at 400 degrees per second of
                // cooking time.
                SlotA.GetChild(0).transform.localRotation = Quaternion.Euler(CookingTime * 400, 90, 90);
            }
            else if (curIdx == 1)
            {
                SlotB.GetChild(0).transform.localRotation = Quaternion.Euler(CookingTime * 400, 90, 90);
            }
            else if (curIdx == 2)
            {
                SlotC.GetChild(0).transform.localRotation = Quaternion.Euler(CookingTime * 400, 90, 90);
            }
            else if (curIdx == 3)
            {
                SlotD.GetChild(0).transform.localRotation = Quaternion.Euler(CookingTime * 400, 90, 90);
            }

            // These rotations are 10 degrees per frame, so their speed depends on the frame rate.
            smallRotator.transform.Rotate(0, 10, 0);
            topRotator.transform.Rotate(0, 10, 0);

            // Scrolls the tape texture by one full texture width per second of cooking time.
            tape.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(CookingTime,0));

            if (CookingTime > CookingDuration)
            {
                CookFinised();
            }
        }



        topGeo.transform.localPosition = new Vector3(topGeoOriginPos.x, JoyStickPosY, topGeoOriginPos.z);

        Vector3 cur = button.localPosition;
        buttonTargetZ = isButtonPshd ? pshdPosY : origPosY;
        cur.y = Mathf.Lerp(cur.y, buttonTargetZ, Time.deltaTime * 30);
        button.localPosition = cur;

        Vector3 curB = buttonB.localPosition;
        buttonTargetZB = isButtonPshdB ? pshdPosY : origPosY;
        curB.y = Mathf.Lerp(curB.y, buttonTargetZB, Time.deltaTime * 30);
        buttonB.localPosition = curB;

        // The offset is negated and written to the rail's local x.
        curRailPosZ = Mathf.Lerp(curRailPosZ, -targetRailPosZ, Time.deltaTime * 5);
        railGeo.transform.localPosition = new Vector3(curRailPosZ, railGeo.transform.localPosition.y, railGeo.transform.localPosition.z);
    }

    void CookFinised()
    {
        CookingTime = 0f;
        isClosed = false;
    }

    /// <summary>
    /// Places a new package under the current slot's third child, textured with targetTex. Its
    /// height comes from the blueprint of the EumsikMulchae on that child.
    /// </summary>
    void SpawnPackage() 
    {
        Transform target = null;

        if (curIdx == 0)
        {
            target = SlotA.GetChild(2).transform;
        }
        else if (curIdx == 1)
        {
            target = SlotB.GetChild(2).transform;
        }
        else if (curIdx == 2)
        {
            target = SlotC.GetChild(2).transform;
        }
        else if (curIdx == 3)
        {
            target = SlotD.GetChild(2).transform;
        }

        var pckg = Instantiate(packageGeo.gameObject, target);

        pckg.transform.GetComponent<Renderer>().material.SetTexture("_MainTex", targetTex);

        float pckgY = target.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.packageY;

        pckg.transform.localPosition = new Vector3(0, pckgY, 0);
        pckg.transform.localScale = new Vector3(1.100957f, 1.100957f, 1.100957f);
    }

    /// <summary>
    /// Waiting for the end of the frame lets the tray food spawned in Start exist before each table
    /// food's drag is released.
    /// </summary>
    IEnumerator SpawnFoodCo()
    {
        yield return new WaitForEndOfFrame();

        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
        {
            foreach (EumsikGakChae coloringFoodInstance in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                coloringFoodInstance.Object.drag.ReleaseTouch(false);
            }
        }
    }

    /// <summary>
    /// Packages only when the slot's third child has no children. A slot that already holds a
    /// package leaves the machine open, and isGeoMoved stays set until the joystick is raised.
    /// </summary>
    IEnumerator Close()
    {
        Transform target = null;

        if (curIdx == 0)
        {
            target = SlotA.GetChild(2).transform;
        }
        else if (curIdx == 1)
        {
            target = SlotB.GetChild(2).transform;
        }else if (curIdx == 2)
        {
            target = SlotC.GetChild(2).transform;
        } else if (curIdx == 3)
        {
            target = SlotD.GetChild(2).transform;
        }

        if (target.transform.childCount == 0)
        {
            Debug.Log("close!!!");
            isClosed = true;
            SpawnPackage();

            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.packageMachine, 1f, -1f);
        }
        yield return null;
    }
}
