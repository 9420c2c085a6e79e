/*
 * Runs the fridge cooling station. A tap on either door collider pulls the first table food into
 * the fridge on a sliding tray, the door closes and a two-second cooling timer runs. When the
 * timer ends, the door opens, smoke bursts and the food is lifted and flipped before a shaker
 * component is attached to it. Update eases the door, tray, thermometer, pan spin and camera
 * offsets toward targets each frame, and the coroutines and the timer mostly change those targets
 * and flags. Taps are ignored until half a second after a candy food spawns, and spawned food is
 * re-parented onto the tray with hand models attached.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic; // for List

public class RefrigerController : Singleton<RefrigerController>
{
    [HideInInspector]
    public State state;
    public GameObject door;
    /// <summary>
    /// Door y angle that Update eases toward: 0 while closed, doorOriginRot while open.
    /// </summary>
    private float doorRot;
    private float doorTargetRot;
    private float curDoorRot;
    private float doorOriginRot;
    public Collider CloseCollider;
    public Collider CloseColliderB;
    private float touchDeltaDist;
    private MTouch joystickTouch;
    private MTouch closeTouch;
    private MTouch closeTouchB;
    private Vector2 firstPrePos;
    private Vector2 prePos;
    public bool isRotaing;
    private bool isRotGeoMoved = false;
    public GameObject refrigerTongue;
    /// <summary>
    /// Tray rest z recorded in Start; Open restores targetTongueZ to it.
    /// </summary>
    private float originTongueZ;
    /// <summary>
    /// Close sets this to 0.0019 to slide the tray in, and Open resets it to the rest value; Update
    /// eases only the tray's z toward it.
    /// </summary>
    private float targetTongueZ;
    public bool isClosed;
    /// <summary>
    /// Seconds cooled since the door closed. It is compared against CookingDuration and reset to 0
    /// when cooling finishes.
    /// </summary>
    private float CookingTime;
    private float CookingDuration = 2f;
    public bool isCookFinished;
    private float cameraTargetOffset;
    private float cameraOffset;
    private float cameraTargetOffsetZ;
    private float cameraOffsetZ;
    private bool isAnimationRunning = false;
    public GameObject pan;
    /// <summary>
    /// Degrees per frame applied to the pan: 5 while closed, 0 while open. curRotVal eases toward
    /// it.
    /// </summary>
    private float targetRotVal;
    private float curRotVal;
    public GameObject theroeometer;
    /// <summary>
    /// Thermometer x values: origin from Start, target set by cooling progress or by Open, current
    /// eased in Update.
    /// </summary>
    private float originPosX;
    private float targetPosX;
    private float curPosX;
    public SoriJeryo coolingAudio;
    private MainTulShaker mt;
    public GameObject leftHand;
    public GameObject rightHand;
    /// <summary>
    /// Hands of the last food processed by SpawnFoodCo. They are handed to the MainTulShaker added
    /// after cooling.
    /// </summary>
    private GameObject curLeftHand;
    private GameObject curRightHand;
    private EumsikJojulja EumsikJojulja;
    /// <summary>
    /// Gate for all touch handling. Only DelayPossibleCo sets it, so taps do nothing until a candy
    /// food has spawned and half a second has passed.
    /// </summary>
    private bool isPossibleOn;

    // 나장 파티클
    public ParticleSystem nangjangPtc;

    /// <summary>
    /// Only Default and Cooling are assigned in this class, and OnTouch starts Close only in
    /// Default.
    /// </summary>
    public enum State
    {
        Default = 0,
        Cooling = 1,
        CoolingFinished = 2,
        TulFinished = 3,
    }

    /// <summary>
    /// Registers for tool-priority touches and food spawn events and records the door, tray and
    /// thermometer rest values. When the loader's autoFoodImport is anything but -1, it also spawns
    /// that tray food and moves the table food onto the tray.
    /// </summary>
    private void Start()
    {
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;
        // All three door values start equal, so the door stays still until the closed flag
        // changes.
        doorOriginRot = curDoorRot = doorTargetRot = door.transform.localRotation.eulerAngles.y;
        originTongueZ = targetTongueZ = refrigerTongue.transform.localPosition.z;
        isRotGeoMoved = true;

        curPosX = originPosX = targetPosX = theroeometer.transform.localPosition.x;

        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }

        state = State.Default;
    }

    /// <summary>
    /// Only foods whose blueprint is a candy move onto the tray and arm the delayed touch gate.
    /// </summary>
    void OnFoodGameObjectSpawned(EumsikMulchae fgo)
    {
        if(fgo.Instance.OriginBlueprint.isCandyTul)
        {
            StartCoroutine(SpawnFoodCo());
            StartCoroutine(DelayPossibleCo());
        }
    }

    /// <summary>
    /// Each close touch field keeps a press that hit its collider until that finger releases, so
    /// one press starts at most one Close. While the first touch is held, the method returns before
    /// checking the second collider.
    /// </summary>
    private void OnTouch(List<MTouch> touches)
    {
        // Candy Delay
        if (!isPossibleOn) return;

        // 1. 첫번째 손가락이 Press이고 건들인 오브젝트가 현재의 녀석이면
        if (closeTouch == null)
        {
            closeTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, CloseTouchFilter);
            if (closeTouch != null && state == State.Default)
            {
                // Close itself moves state to Cooling, and nothing here sets it back, so only the
                // first qualifying tap starts it.
                StartCoroutine(Close());
            }
        }
        else
        {
            if (closeTouch.State != MTouchState.Release) return;
            closeTouch = null;
        }

        // 1. 첫번째 손가락이 Press이고 건들인 오브젝트가 현재의 녀석이면
        if (closeTouchB == null)
        {
            closeTouchB = TouchSystem.FilterTouch(touches, MTouchState.Press, CloseTouchFilterB);
            if (closeTouchB != null && state == State.Default)
            {
                StartCoroutine(Close());
            }
        }
        else
        {
            if (closeTouchB.State != MTouchState.Release) return;
            closeTouchB = null;
        }
    }

    /// <summary>
    /// Undoes Start's registrations, returns the camera offsets to zero and mutes the cooling loop.
    /// </summary>
    void OnDestroy()
    {
        Debug.Log("destroy");
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
        EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
        Singleton<GameCamera>.Instance.MoveZ(0);
        Singleton<GameCamera>.Instance.MoveY3(0);

        if (coolingAudio != null)
        {
            coolingAudio.Source.volume = 0f;
        }
    }

    private bool CloseTouchFilter(MTouch touch)
    {
        RaycastHit rch;
        // True when the touch ray hits the first door collider within 1000 units.
        return CloseCollider.GetComponent<Collider>().Raycast(touch.ToRay(), out rch, 1000);
    }
    private bool CloseTouchFilterB(MTouch touch)
    {
        RaycastHit rch;
        return CloseColliderB.GetComponent<Collider>().Raycast(touch.ToRay(), out rch, 1000);
    }
    /// <summary>
    /// Easing here uses Lerp with a factor of deltaTime times 5, or 7 for the camera. At 60 fps
    /// that is about 0.083, so each frame closes roughly 8% of the remaining gap.
    /// </summary>
    void Update()
    {
        curPosX = Mathf.Lerp(curPosX, targetPosX, Time.deltaTime * 5);
        theroeometer.transform.localPosition = new Vector3(curPosX, theroeometer.transform.localPosition.y, theroeometer.transform.localPosition.z);


        // Loop volume is 0.02 times this: 0.2 while closed, 0.02 while open.
        var refriCoolingChange = (isClosed == true ? 10f : 1f);

        // The previous handle is passed in and the returned one stored, every frame.
        coolingAudio = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<PicaSoriJungsim>.Instance.refriCooling, coolingAudio, 0.02f * refriCoolingChange, 1);

        curRotVal = Mathf.Lerp(curRotVal, targetRotVal, Time.deltaTime * 5);
        // Rotate is relative, so the pan keeps spinning while closed and eases to a stop after
        // opening.
        pan.transform.Rotate(new Vector3(0, 0, curRotVal));
        if (isClosed)
        {
            // 문 돌아가는 각도
            doorRot = 0;

            CookingTime += Time.deltaTime;
            // The thermometer target is driven by the elapsed fraction of cooling, 0 at close and
            // 1 after CookingDuration (2 s), between the two given x values.
            targetPosX = MathHelperDonut.Remap01(CookingTime / CookingDuration, 0.003685993f, -0.00371f);

            targetRotVal = 5;

            // Open clears isClosed before StartCoroutine returns, because a coroutine runs up to
            // its first yield at once. This makes the finish fire once per cooling cycle.
            if (CookingTime > CookingDuration)
            {
                CookFinised();
            }
        }
        else
        {
            targetRotVal = 0;
            doorRot = doorOriginRot;
        }

        curDoorRot = Mathf.Lerp(curDoorRot, doorRot, Time.deltaTime * 5);
        door.transform.localRotation = Quaternion.Euler(door.transform.localRotation.eulerAngles.x, curDoorRot, door.transform.localRotation.eulerAngles.z);

        // Only z is eased; x and y keep their current values.
        refrigerTongue.transform.localPosition = Vector3.Lerp(refrigerTongue.transform.localPosition, new Vector3(refrigerTongue.transform.localPosition.x, refrigerTongue.transform.localPosition.y, targetTongueZ), Time.deltaTime * 5);


        if (isCookFinished)
        {
            if (Singleton<GameCamera>.Instance != null)
            {
                // Offsets come from GiguJojulja's scales, or 0 when it is absent. Nothing here
                // clears isCookFinished, so the camera stays shifted after the first finish.
                cameraTargetOffset = (Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.CamDownOffsetScale : 0f);
                cameraTargetOffsetZ = (Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.CamZOffsetScale : 0f);
            }
        }
        else
        {
            if (Singleton<GameCamera>.Instance != null)
            {
                cameraTargetOffset = 0;
                cameraTargetOffsetZ = 0;

            }
        }

        cameraOffset = Mathf.Lerp(cameraOffset, cameraTargetOffset, Time.deltaTime * 7);
        Singleton<GameCamera>.Instance.MoveY3(cameraOffset);

        cameraOffsetZ = Mathf.Lerp(cameraOffsetZ, cameraTargetOffsetZ, Time.deltaTime * 7);
        Singleton<GameCamera>.Instance.MoveZ(cameraOffsetZ);
    }

    // 굽기 종료
    private void CookFinised()
    {
        // Open is started by its name string, so renaming that method stops it from running.
        // Resetting the timer lets a later cycle start from 0.
        StartCoroutine("Open");
        CookingTime = 0;
        isCookFinished = true;
        StartCoroutine(CookFinishedCo());
    }

    public void SetTulEmitFinished()
    {
        // EmitFinished is also started by name. It sends the first table food away and destroys
        // it.
        StartCoroutine("EmitFinished");
    }

    IEnumerator Open()
    {
        // Stops the cooling timer in Update and sends the door, tray and thermometer back to their
        // rest values.
        isClosed = false;
        targetPosX = originPosX;

        targetTongueZ = originTongueZ;
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FridgeOpen, 1, -1);
        yield return null;
    }


    IEnumerator Close()
    {
        // Set before the food check, so a tap on an empty table still leaves Default and later
        // taps are ignored.
        state = State.Cooling;

        // 테이블 음식 있는지 리스트 확인
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0 )
        {
            // Only the first table food is taken.
            Transform curTul = Singleton<EumsikJojulja>.Instance.tableFood[0].Object.transform;

            // 꺼내서 나장으로 이동
            curTul.GetComponent<EumsikMulchae>().enabled = false;
            curTul.GetComponent<EumsikKkulGi>().enabled = false;
            // Kinematic with collisions off, the food is no longer moved by physics while the tray
            // carries it.
            curTul.GetComponent<Rigidbody>().isKinematic = true;
            curTul.GetComponent<Rigidbody>().detectCollisions = false;
            // The 0.5 s wait gives the tray time to slide in before the door shuts.
            targetTongueZ = 0.0019f;
            yield return new WaitForSeconds(0.5f);

            // Cooling begins only here, so with no table food the door never closes.
            isClosed = true;
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FridgeClose, 1, -1);
        }

        yield return null;
    }

    IEnumerator CookFinishedCo()
    {

        // Reads tableFood[0] without a count check, so the food that Close moved in must still be
        // listed.
        Transform curTul = Singleton<EumsikJojulja>.Instance.tableFood[0].Object.transform;
        curTul.GetComponent<EumsikMulchae>().enabled = false;
        curTul.GetComponent<EumsikKkulGi>().enabled = false;
        curTul.GetComponent<Rigidbody>().isKinematic = true;
        curTul.GetComponent<Rigidbody>().detectCollisions = false;

        // Plays the finish sound and emits a burst of 100 smoke particles.
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.refriFinished, 1, -1);

        // 연기 이펙트
        nangjangPtc.Emit(100);

        yield return new WaitForSeconds(0.1f);
        // Lifts the food 0.01 in local space; MoveAnimationCo also turns it 180 degrees about x.
        var tgVec = curTul.localPosition + new Vector3(0, 0.01f, 0);
        var tgEuler = curTul.eulerAngles + 180 * new Vector3(1, 0, 0);
        StartCoroutine(MoveAnimationCo(curTul, 1, tgVec, tgEuler));
        yield return null;
    }

    private IEnumerator MoveAnimationCo(Transform tg, float time, Vector3 tgVec, Vector3 tgEuler)
    {
        // If another move is already running, the motion is skipped but the shaker is still added.
        if (isAnimationRunning == false)
        {
            isAnimationRunning = true;
            float i = 0.0f;
            float rate = 1.0f / time;
            while (i < 1.0f)
            {
                i += Time.deltaTime * rate;
                // Lerping from the current position with a growing i eases out and lands exactly
                // on tgVec on the step where i reaches 1.
                Vector3 target = Vector3.Lerp(tg.localPosition, tgVec, i);
                tg.localPosition = target;
                // Each frame turns 180 times deltaTime divided by time degrees, so the total comes
                // to about 180. With time 1 at 60 fps, that is 3 degrees over 60 frames.
                tg.transform.Rotate(new Vector3(180 * (Time.deltaTime*rate), 0, 0));
                yield return 0;
            }
            isAnimationRunning = false;
        }
        // The shaker receives the hand objects made by SpawnFoodCo.
        mt = tg.gameObject.AddComponent<MainTulShaker>();
        mt.leftHand = curLeftHand;
        mt.rightHand = curRightHand;
        yield return 0;
    }

    /// <summary>
    /// Disables the shaker and FSBodyComponent on the first table food and slides it toward local
    /// (-10, 0.4, -5) over about one second at rate 1. EumsikJojulja then destroys it.
    /// </summary>
    public IEnumerator EmitFinished()
    {
        // 테이블에 있는 주문만들 불러옴
        Transform curTul = Singleton<EumsikJojulja>.Instance.tableFood[0].Object.transform;
        curTul.GetComponent<MainTulShaker>().enabled = false;
        curTul.GetComponent<FSBodyComponent>().enabled = false;

        if (isAnimationRunning == false)
        {
            isAnimationRunning = true;
            float i = 0.0f;
            float rate = 1.0f;
            while (i < 1.0f)
            {
                i += Time.deltaTime * rate;
                Vector3 target = Vector3.Lerp(curTul.localPosition, new Vector3(-10, 0.4f, -5), i);
                curTul.localPosition = target;
                yield return 0;
            }
            isAnimationRunning = false;
        }
        Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(curTul.GetComponent<EumsikMulchae>());

        yield return 0;
    }

    IEnumerator SpawnFoodCo()
    {
        yield return new WaitForEndOfFrame();
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
        {
            foreach (EumsikGakChae fc in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                // Each table food is released from dragging, placed at the spawn point and
                // parented to the tray so it moves in and out with it.
                fc.Object.drag.ReleaseTouch(false);
                fc.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
                fc.Object.trans.SetParent(refrigerTongue.transform);

                // Hands become children of the food with fixed local poses and hidden meshes. Each
                // loop overwrites curLeftHand and curRightHand, so only the last food's pair is
                // kept.
                GameObject tempLeftHand = Instantiate(leftHand, Vector3.zero, Quaternion.identity, fc.Object.trans);
                GameObject tempRightHand = Instantiate(rightHand, Vector3.zero, Quaternion.identity, fc.Object.trans);

                tempLeftHand.transform.localPosition = new Vector3(0.0151f, -0.00074f, -0.01961f);
                tempLeftHand.transform.localRotation = Quaternion.Euler(new Vector3(-105.422f, 7.012f, 8.066986f));
                tempLeftHand.transform.localScale = new Vector3(1.194142f, 1.194142f, 1.194142f);
                tempLeftHand.transform.GetComponent<MeshRenderer>().enabled = false;
                curLeftHand = tempLeftHand;
                tempRightHand.transform.localPosition = new Vector3(0.0135f, -0.00055f, 0.02162f);
                tempRightHand.transform.localRotation = Quaternion.Euler(new Vector3(94.013f, 60.76099f, 84.641f));
                tempRightHand.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                tempRightHand.transform.GetComponent<MeshRenderer>().enabled = false;
                curRightHand = tempRightHand;

            }
        }
    }

    /// <summary>
    /// Arms touch handling half a second after a candy food spawns.
    /// </summary>
    IEnumerator DelayPossibleCo()
    {
        yield return new WaitForSeconds(0.5f);
        isPossibleOn = true;
    }
}
