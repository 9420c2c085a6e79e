/*
 * Runs a mold-filling station driven by a touch lever. OnTouch claims one touch that starts on the
 * lever collider, and Update turns the drag distance into the lever's z rotation. When the lever
 * swings past its trigger angle, ZubStart runs if the mixture is filled and ZubEmpty runs if not.
 * A fill moves the state to Mixing, where Update spins the dispenser for just over a second.
 * OnMixFinished then copies the mixture onto the current mold and records it in EumsikJojulja.
 * ZubEnd advances curIdx and slides the holder, and GiguJojulja.isBackAllowed stays cleared from
 * the fill trigger until that slide ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TulController : Singleton<TulController>
{
    public float ShakeFrequency = 0.02f; // How often the screen shakes
    public float ShakeRotationAmount = 1.5f;// The amount the screen shakes

    private Quaternion originalMachineRotation;

    public GameObject TulItemHolder;

    private int curIdx;

    private int maxIdx;

    public float moveDist;

    private Vector3 originHolderPos;

    private Vector3 targetHolderPos;

    private Vector3 HolderPos;

    private Tul currentTul;

    public ZubGiMixture zubGiMixture;

    public GameObject Button;

    public GameObject zubGiRotation;

    public Collider ButtonCollider;

    private Quaternion tragetShakeRotation = Quaternion.identity;

    [HideInInspector]
    public TulController.State state;

    private MTouch touch;

    private float zubTime;

    private float rotatingVal;

    private float lastShakeTime;

    private float buttonTargetX;

    private float buttonOriginX;

    public GameObject tulFinishPos;

    private float cameraOffset;

    private float cameraTargetOffset;

    public bool tulfillfinished;

    public GameObject tulObj;

    private Vector2 firstPrePos;

    private float JjikgaeStickRot;

    private float JjikgaeStickTargetRot;

    private Quaternion JjikgaeStickOriginRot;

    private float touchDeltaDist;

    private Vector2 prePos;

    public bool isRotaing;

    private bool isLeverPulled;

    public GameObject tulUpGroup;

    private float originUpGroupRotY;

    private float curUpGroupRotY;

    private float targetUpGroupRotY;

    private void Start()
    {
        Singleton<BottomSunbanJojulja>.Instance.SetItems(0);
        // The extra one pairs with ZubStart's check curIdx < maxIdx - 1, which allows one fill per
        // child mold. For example, 4 children give maxIdx 5, so indices 0 to 3 can be filled.
        this.maxIdx = this.TulItemHolder.transform.childCount + 1;
        this.originHolderPos = this.TulItemHolder.transform.localPosition;
        this.targetHolderPos = this.originHolderPos;
        this.HolderPos = this.originHolderPos;
        this.buttonTargetX = this.Button.transform.localPosition.x;
        this.buttonOriginX = this.buttonTargetX;
        // Registered at TOOL priority, and OnDestroy removes the same handler.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch), TouchWoosun.TOOL);
        this.JjikgaeStickOriginRot = this.Button.transform.localRotation;
        this.JjikgaeStickRot = this.Button.transform.localRotation.eulerAngles.x;
        // This is the rest angle Update eases back to when nothing is held, and it is also the low
        // end of the drag range used in Update.
        this.JjikgaeStickTargetRot = -20f;
        this.originUpGroupRotY = this.tulUpGroup.transform.localRotation.eulerAngles.y;
        this.targetUpGroupRotY = this.originUpGroupRotY;
        this.curUpGroupRotY = this.originUpGroupRotY;
        // A value of -1 skips the automatic import. Any other value spawns tray food and then
        // places the first liquid food one frame later.
        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            UnityEngine.Debug.Log("autpspawn!!!!" + Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count);
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            base.StartCoroutine(SpawnFoodCo());
        }

    }

    private void OnTouch(List<MTouch> touches)
    {
        if (this.touch == null)
        {
            // Only a fresh press whose ray hits ButtonCollider is taken. It is marked Used and
            // kept until its release is seen.
            this.touch = TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(this.ButtonTouchFilter), false);
            if (this.touch != null)
            {
                this.touch.Used = true;
                this.firstPrePos = this.touch.Position;
            }
        }
        else if (this.touch.State == MTouchState.Release)
        {
            // Dropping the touch lets Update ease the lever back toward -20.
            this.touch = null;
        }
    }

    private void Update()
    {
        if (this.touch == null)
        {
            this.JjikgaeStickRot = Mathf.Lerp(this.JjikgaeStickRot, this.JjikgaeStickTargetRot, Time.deltaTime * 5f);
        }
        else if (this.touch.State == MTouchState.Hold)
        {
            // The distance is measured from the first press point, not from the last frame, so the
            // angle follows the whole drag. Remap turns the range 0 to 500 into -20 to 52.
            this.touchDeltaDist = (this.touch.Position - this.firstPrePos).magnitude;
            Vector2 moveDir = (this.touch.Position - this.prePos).normalized;
            this.JjikgaeStickRot = MathHelperDonut.Remap(this.touchDeltaDist, 0f, 500f, -20f, 52f);
            // A downward screen movement since the previous hold frame sets isRotaing.
            if (moveDir.y < 0f)
            {
                this.isRotaing = true;
            }
            else
            {
                this.isRotaing = false;
            }
            this.prePos = this.touch.Position;
        }
        // The stick value goes into the z angle, while x and y are kept from the lever's original
        // rotation.
        this.Button.transform.localRotation = Quaternion.Euler(this.JjikgaeStickOriginRot.eulerAngles.x, this.JjikgaeStickOriginRot.eulerAngles.y, this.JjikgaeStickRot);
        // eulerAngles.z comes back in 0 to 360, so a rest value of -20 reads as 340 and does not
        // fire. The trigger fires once z sits between 0 and 34, and isLeverPulled latches so it
        // fires only once per pull.
        if (this.Button.transform.localRotation.eulerAngles.z < 34f && !this.isLeverPulled)
        {
            this.isLeverPulled = true;
            if (zubGiMixture.IsFilled())
            {
                Singleton<GiguJojulja>.Instance.isBackAllowed = false;
                base.StartCoroutine(ZubStart());
            }
            else
            {
                base.StartCoroutine("ZubEmpty");
            }
        }
        // The latch re-arms only after the stick goes back below 0.
        if (this.JjikgaeStickRot < 0f)
        {
            this.isLeverPulled = false;
        }
        // Default resets the mix timer and shake target on every frame. Mixing spins zubGiRotation
        // at 200 degrees per second and finishes once zubTime passes 1 second.
        switch (this.state)
        {
            case TulController.State.Default:
                this.zubTime = 0f;
                this.tragetShakeRotation = this.originalMachineRotation;
                break;
            case TulController.State.Mixing:
                // With calculateShakeTime false, this only picks a new random shake target on each
                // frame.
                this.ShakeTransform(this.originalMachineRotation, ref this.tragetShakeRotation, false);
                this.zubGiRotation.transform.localRotation = Quaternion.Euler(0f, this.rotatingVal, 0f);
                this.rotatingVal += Time.deltaTime * 200f;
                this.zubTime += Time.deltaTime;
                if (this.zubTime > 1f)
                {
                    this.OnMixFinished(null, true);
                }
                break;
        }
        // The up group eases toward whatever target SetUpGrpOn or SetUpGrpOff last set.
        this.curUpGroupRotY = Mathf.Lerp(this.curUpGroupRotY, this.targetUpGroupRotY, Time.deltaTime * 3f);
        this.tulUpGroup.transform.localRotation = Quaternion.Euler(this.tulUpGroup.transform.localRotation.eulerAngles.x, this.curUpGroupRotY, this.tulUpGroup.transform.localRotation.eulerAngles.z);
    }

    public void SetUpGrpOn()
    {
        this.targetUpGroupRotY = this.originUpGroupRotY;
    }

    public void SetUpGrpOff()
    {
        this.targetUpGroupRotY = -180f;
    }

    private void OnMixFinished(EumsikMulchae fgo = null, bool animate = true)
    {
        // Going back to Default first stops Update from calling this again on the next frame.
        // CalculateInst must run before ZubEnd, because ZubEnd increments curIdx.
        this.state = TulController.State.Default;
        this.buttonTargetX = this.buttonOriginX;
        this.rotatingVal = 0f;
        this.CalculateInst();
        base.StartCoroutine(this.ZubEnd());
    }

    private void OnDestroy()
    {
        UnityEngine.Debug.Log("destroy");
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch));
        }
    }

    public void SetCurrentTul(Tul tul)
    {
        this.currentTul = tul;
    }

    public Tul GetCurrentTul()
    {
        return this.currentTul;
    }

    private bool ButtonTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return this.ButtonCollider.Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    private void ShakeTransform(Quaternion originalRotation, ref Quaternion targetShakeRotation, bool calculateShakeTime = false)
    {
        // Each axis gets its own random angle within plus or minus ShakeRotationAmount. For
        // example, 1.5 gives each of x, y and z a value in -1.5 to 1.5 degrees.
        targetShakeRotation = (originalRotation * Quaternion.Euler(this.GetShakeRange(), this.GetShakeRange(), this.GetShakeRange()));
        if (!calculateShakeTime)
        {
            return;
        }
        this.lastShakeTime = Time.time + this.ShakeFrequency;
    }

    private float GetShakeRange()
    {
        return UnityEngine.Random.Range(-this.ShakeRotationAmount, this.ShakeRotationAmount);
    }

    private void CalculateInst()
    {
        // The mold's first child must carry a BbangTul. Its filled flag and material are stored at
        // curIdx in the shared arrays.
        BbangTul bbangTul = this.currentTul.transform.GetChild(0).GetComponent<BbangTul>();
        bbangTul.lqdInst = this.zubGiMixture.instance;
        bbangTul.gameObject.SetActive(true);
        bbangTul.CopyMat();
        Singleton<EumsikJojulja>.Instance.tulFilled[this.curIdx] = true;
        Singleton<EumsikJojulja>.Instance.tulMat[this.curIdx] = bbangTul.GetComponentInChildren<Renderer>().material;
    }

    private IEnumerator ZubEmpty()
    {
        float i = 0f;
        // About 1/0.15, so the loop lasts roughly 0.15 seconds. Each frame lerps from the current
        // rotation toward 30 degrees past it, so the target moves along with the turn.
        float rate = 6.6666665f;
        while (i < 1f)
        {
            i += Time.deltaTime * rate;
            Quaternion targetRot = Quaternion.Lerp(this.zubGiRotation.transform.localRotation, Quaternion.Euler(new Vector3(0f, this.zubGiRotation.transform.localRotation.eulerAngles.y + 30f, 0f)), i);
            this.zubGiRotation.transform.localRotation = targetRot;
            yield return 0;
        }
        yield return new WaitForSeconds(0.2f);
        this.buttonTargetX = this.buttonOriginX;
        yield return null;
        yield break;
    }

    public IEnumerator ZubStart()
    {
        // ZubStart starts a fill only from Default and while an unfilled mold remains. Otherwise
        // the coroutine does nothing.
        if (this.state == TulController.State.Default && this.curIdx < this.maxIdx - 1)
        {
            this.SetCurrentTul(this.TulItemHolder.transform.GetChild(this.curIdx).GetComponent<Tul>());
            this.state = TulController.State.Mixing;
            Singleton<MoldingJojulja>.Instance.jsg.moldingCnt++;
            this.zubGiMixture.StartEmptyFilling();
        }
        yield return null;
    }

    private IEnumerator ZubEnd()
    {
        this.curIdx++;
        // The holder shifts along x by moveDist for each filled mold. For example, moveDist 0.3
        // after the second fill (curIdx 2) gives an offset of 0.6.
        this.targetHolderPos = this.originHolderPos + new Vector3(this.moveDist * this.curIdx, 0f, 0f);
        float i = 0f;
        while (i < 1f)
        {
            // i reaches 1 in about half a second. Lerping from the current position with a rising
            // factor eases out, and it lands exactly on the target because Lerp clamps t at 1.
            i += Time.deltaTime * 2f;
            this.HolderPos = Vector3.Lerp(this.HolderPos, this.targetHolderPos, i);
            this.TulItemHolder.transform.localPosition = this.HolderPos;
            yield return 0;
        }
        // Back navigation is turned on again only after the slide has finished.
        Singleton<GiguJojulja>.Instance.isBackAllowed = true;
        yield return null;
    }

    private IEnumerator SpawnFoodCo()
    {
        UnityEngine.Debug.Log("spawn!!!!" + Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count);
        // tableLiquidFood is read only after waiting to the end of the frame. Its first entry is
        // moved to spawnPos and released as if it had been dropped.
        yield return new WaitForEndOfFrame();
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0)
        {
            UnityEngine.Debug.Log("spawn!!!!");
            LiquidFoodInstance liquidFood = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0];

            liquidFood.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;

            liquidFood.Object.drag.ReleaseTouch(false);

        }
    }

    /// <summary>
    /// Update acts only on Default and Mixing.
    /// </summary>
    public enum State
    {
        Default,
        PreMixing,
        Mixing,
        EmptyMixing,
        ClosingLid
    }
}
