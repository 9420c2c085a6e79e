/*
 * Runs a mixing machine as a Unity singleton. Start opens the lid, registers a TOOL touch handler,
 * records the resting rotations and positions, subscribes to food and liquid spawn events and
 * schedules an automatic food import. A button press in the Default state starts JewsergiClose
 * only when food or liquid is present, jsCup sits inside and limitButton is set; any other press
 * only bounces the button. JewsergiClose moves state from ClosingLid to Mixing, and Update then
 * shakes the machine and tints the cup for two seconds before OnMixFinished reopens the lid,
 * returns to Default and destroys all contents.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JewsergiJojulja : Singleton<JewsergiJojulja>
{
    public enum State
    {
        Default,
        PreMixing,
        Mixing,
        EmptyMixing,
        ClosingLid,
    }

    public float SmallStreamArea = 5f;

    private const float BUTTON_START_Z = 0;
    private const float BUTTON_PUSHED_Z = -.9f;

    private const string LID_OPEN_ANIMATION = "LidOpenAnimation";
    private const string LID_CLOSE_ANIMATION = "LidCloseAnimation";

    public Transform MixLimit;
    public Transform JuiceMachineShakePart;
    public Transform JuiceMachineTopShakePart;

    public Transform ButtonTransform;
    public Collider ButtonCollider;

    public Animation LidAnimator;

    /// <summary>
    /// Rotation that Update eases JuiceMachineShakePart toward: reset to the original in Default
    /// and re-randomised on every Mixing frame.
    /// </summary>
    private Quaternion targetShakeRotation = Quaternion.identity;
    private Quaternion originalTopRotation;
    private Quaternion targetTopShakeRotation = Quaternion.identity;

    /// <summary>
    /// Press currently claimed by this component; further presses are ignored until it is released
    /// or a branch in OnTouch clears it.
    /// </summary>
    MTouch touch;

    private float colliderRotationValue = 0.1f;

    private Vector3 originalMixLimitPosition;

    [HideInInspector]
    public State state;

    float[] originalJuiceColliderAngle;
    Vector2[] originalJuiceColliderPosition;
    Quaternion originalJuiceMachineRotation;

    List<EumsikGakChae> toolFood;
    float lastShakeTime;

    public float ShakeFrequency = 0.02f;
    public float ShakeRotationAmount = 1.5f;
    float buttonTargetZ;

    private float timeSinceLastSpawn = 5;

    public float StartMixingDelay;
    private float preparingTime;

    /// <summary>
    /// While false, a valid press is claimed but does not start mixing; DelayLimitCo clears it for
    /// one second.
    /// </summary>
    public bool limitButton = true;

    public float FailSafeTime;

    int foodPieceIndex;

    float mixingTime;

    private EumsikJojulja EumsikJojulja;
    public Transform colTransform;
    /// <summary>
    /// Target local y for colTransform: lowered during Mixing and reset to 0 in OnMixFinished.
    /// </summary>
    public float targetColY;

    public JewsergiCup jsCup = null;

    public bool liquidFilling;

    /// <summary>
    /// Liquids reported by OnLiquidObjectSpawned; they are averaged into the colour and cooking
    /// values and destroyed when mixing ends.
    /// </summary>
    public List<LiquidFoodInstance> jewsergiLqdGrp;

    public LiquidStream liquidStream;
    public CupWater cW;

    public ParticleSystem ShakeParticle;
    public Color curColor;

    public SoriJeryo jewsergiIng;

    void Start()
    {
        // Must exist before the subscription below, because OnLiquidObjectSpawned adds to it.
        jewsergiLqdGrp = new List<LiquidFoodInstance>();

        ShakeParticle.Stop();
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.JuicerOpenLid, .8f);
        AnimationState lS = LidAnimator.GetComponent<Animation>()["JewsergiOpen"];
        LidAnimator.Play("JewsergiOpen");

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);


        // Originals are captured before any shaking, so the Default case can ease back to them.
        originalMixLimitPosition = MixLimit.position;


        originalJuiceMachineRotation = JuiceMachineShakePart.localRotation;
        originalTopRotation = JuiceMachineTopShakePart.localRotation;


        // Resting button depth; a press sets 0.075, and OnMixFinished or JewsergiCloseEmpty
        // restore this value.
        buttonTargetZ = 0.08065915f;
        targetColY = 0;

        this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        // Both handlers are removed again in OnDestroy.
        this.EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;
        this.EumsikJojulja.OnLiquidObjectSpawned += OnLiquidObjectSpawned;

        StartCoroutine(DelaySpawnFoodCo());

        Singleton<GiguJojulja>.Instance.isBackAllowed = true;
    }

    protected void OnDestroy()
    {
        // The field is set only in Start, so this skips unsubscribing when Start never ran.
        if (this.EumsikJojulja != null)
        {
            this.EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
            this.EumsikJojulja.OnLiquidObjectSpawned -= OnLiquidObjectSpawned;
        }

        // Unregistering is skipped when no TouchSystem instance exists.
        if (Singleton<TouchSystem>.Instance != null)
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
    }
    /// <summary>
    /// Any spawned food blocks the button for one second through DelayLimitCo.
    /// </summary>
    void OnFoodGameObjectSpawned(EumsikMulchae fgo)
    {
        StartCoroutine(DelayLimitCo());
    }
    void OnLiquidObjectSpawned(LiquidFoodGameObject fgo)
    {
        StartCoroutine(DelayLimitCo());
        // The Contains check counts a liquid reported twice only once, so each liquid carries one
        // weight in the averages.
        if (!jewsergiLqdGrp.Contains(fgo.Instance))
        {
            jewsergiLqdGrp.Add(fgo.Instance);
        }
    }

    private void OnTouch(List<MTouch> touches)
    {
        if (this.touch == null)
        {
            // Claims the first new press whose ray hits ButtonCollider.
            this.touch = TouchSystem.FilterTouch(touches, MTouchState.Press, ButtonTouchFilter);
            if (this.touch != null)
            {
                this.touch.Used = true;

                // Outside Default the press stays claimed, so nothing else reacts until it is
                // released.
                if (this.state != State.Default)
                    return;

                if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0 || jewsergiLqdGrp.Count > 0)
                {
                    if (jsCup.isInJewSergi)
                    {
                        // When limitButton is false the touch is kept and the method returns, so
                        // the press does nothing until release.
                        if (limitButton)
                        {
                            this.touch = null;
                            Singleton<GiguJojulja>.Instance.isBackAllowed = false;
                            StartCoroutine(JewsergiClose());
                            // The button stays pushed until OnMixFinished restores it.
                            buttonTargetZ = 0.075f;
                        }
                        return;
                    }
                }
                // No contents or no cup inside: the button dips and springs back after 0.2 s, and
                // the state does not change.
                this.touch = null;
                buttonTargetZ = 0.075f;
                StartCoroutine("JewsergiCloseEmpty");
            }
        }
        else if (this.touch.State == MTouchState.Release)
        {
            this.touch = null;
        }
    }

    private void Update()
    {

        Vector3 buttonPos = this.ButtonTransform.localPosition;
        Vector3 colTransPos = colTransform.localPosition;
        // PreMixing and ClosingLid have no case, so the shake targets keep their last values.
        switch (state)
        {
            case State.Default:
                mixingTime = 0f;

                targetShakeRotation = originalJuiceMachineRotation;
                targetTopShakeRotation = originalTopRotation;
                break;
            case State.Mixing:

                Singleton<GiguJojulja>.Instance.isBackAllowed = false;

                // The colour is recomputed every mixing frame and pushed to the CupWater
                // singleton.
                curColor = CalculateColor();

                Singleton<CupWater>.Instance.UpdateColor(curColor);


                ShakeTransform(originalJuiceMachineRotation, ref targetShakeRotation);
                ShakeTransform(originalTopRotation, ref targetTopShakeRotation, true);

                // The step counts frames, not time: at 60 fps, 0.001 per frame takes about 100
                // frames (about 1.7 s) to reach -0.1.
                if (targetColY > -.1f)
                {
                    targetColY -= .001f;
                }

                // Mixing lasts just over 2 s; the Default case resets the counter each frame.
                mixingTime += Time.deltaTime;
                if (mixingTime > 2f)
                {
                    OnMixFinished();
                }
                break;
            case State.EmptyMixing:
                break;
        }

        // The loop plays at volume 0.6 while mixing and 0 otherwise; the handle PlayLoop returns
        // is passed back on the next frame.
        float frqVal = (state == State.Mixing) ? 1f : 0f;   
        jewsergiIng = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<PicaSoriJungsim>.Instance.JewsergiLoop, jewsergiIng, .6f * frqVal, 1f);

        // A factor of deltaTime*15 is 0.25 at 60 fps, so each frame covers a quarter of the
        // remaining rotation.
        this.JuiceMachineShakePart.transform.localRotation = Quaternion.Lerp(this.JuiceMachineShakePart.transform.localRotation, targetShakeRotation, Time.deltaTime * 15);
        this.JuiceMachineTopShakePart.transform.localRotation = Quaternion.Lerp(this.JuiceMachineTopShakePart.transform.localRotation, targetTopShakeRotation, Time.deltaTime * 15);

        // A factor of deltaTime*30 is 0.5 at 60 fps, so the button closes half the gap per frame.
        buttonPos.z = Mathf.Lerp(buttonPos.z, buttonTargetZ, Time.deltaTime * 30);
        this.ButtonTransform.localPosition = buttonPos;

        colTransPos.y = Mathf.Lerp(colTransPos.y, targetColY, Time.deltaTime * 30);
        colTransform.localPosition = colTransPos;
    }

    /// <summary>
    /// Returns the unweighted mean of every table food's liquid colour and every collected liquid's
    /// colour, alpha included, starting from transparent black. Example: red (1,0,0,1) and blue
    /// (0,0,1,1) give (0.5,0,0.5,1).
    /// </summary>
    public Color CalculateColor()
    {
        Color resultColor = Color.black;
        resultColor.a = 0;

        if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
        {
            foreach (var foodInstance in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                resultColor += foodInstance.GetLiquidColor();
            }
        }

        if (jewsergiLqdGrp.Count != 0)
        {
            foreach (var liquidInstance in jewsergiLqdGrp)
            {
                resultColor += liquidInstance.GetColor();
            }
        }        

        resultColor /= (Singleton<EumsikJojulja>.Instance.tableFood.Count + jewsergiLqdGrp.Count);
        return resultColor;
    }

    /// <summary>
    /// Reverses JewsergiClose: it reopens the lid, returns to Default, stops the stream, cup
    /// filling and particles, restores the button and collider targets, then destroys all contents.
    /// </summary>
    void OnMixFinished(EumsikMulchae fgo = null, bool animate = true)
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.JuicerOpenLid, .8f);

        //JewsergiEnd
        Singleton<GiguJojulja>.Instance.isBackAllowed = true;
        LidAnimator.Play("JewsergiOpen");
        state = State.Default;
        liquidStream.endStream();
        cW.StopFilling();
        ShakeParticle.Stop();
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.JewsergiOff, .4f);
        // Only the first liquid's JewsergiWater is driven, matching the StartFilling call in
        // JewsergiClose.
        if (jewsergiLqdGrp.Count != 0 && jewsergiLqdGrp[0] != null)
        {
            jewsergiLqdGrp[0].Object.GetComponentInChildren<JewsergiWater>().StopFilling();
        }
        targetColY = 0;
        buttonTargetZ = 0.08065915f;

        // Iterating from the end keeps the remaining indices valid if destruction removes entries
        // from tableFood.
        for (int i = Singleton<EumsikJojulja>.Instance.tableFood.Count - 1; i >= 0; i--)
        {
            var foodInstance = Singleton<EumsikJojulja>.Instance.tableFood[i];
            Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(foodInstance.Object);
        }
        for (int i = jewsergiLqdGrp.Count - 1; i >= 0; i--)
        {
            var liquidInstance = jewsergiLqdGrp[i];
            Singleton<EumsikJojulja>.Instance.DestroyLiquidFoodGameObject(liquidInstance.Object);
        }
        // Cleared because its entries refer to objects that were just destroyed.
        jewsergiLqdGrp.Clear();
    }

    /// <summary>
    /// Maps the four x/y corners of rootAABB (z = 0) to world space, takes the largest y, and
    /// returns the world-space centre lifted to that height.
    /// </summary>
    private static Vector3 GetHighestPoint(EumsikGakChae EumsikGakChae)
    {
        Bounds boundingBox = EumsikGakChae.rootAABB;

        Vector3 min = boundingBox.min;
        Vector3 max = boundingBox.max;

        Vector3 pointAA = new Vector3(min.x, max.y);
        Vector3 pointBA = new Vector3(max.x, max.y);
        Vector3 pointAB = new Vector3(min.x, min.y);
        Vector3 pointBB = new Vector3(max.x, min.y);

        float hightestY =  Mathf.Max(
            ConvertToWorldSpace(EumsikGakChae, pointAA).y, 
            ConvertToWorldSpace(EumsikGakChae, pointBA).y, 
            ConvertToWorldSpace(EumsikGakChae, pointAB).y, 
            ConvertToWorldSpace(EumsikGakChae, pointBB).y);

        Vector3 center = EumsikGakChae.Object.GetCenter();

        Vector3 point = ConvertToWorldSpace(EumsikGakChae, center);
        point.y = hightestY;

        return point;
    }

    private static Vector3 ConvertToWorldSpace(EumsikGakChae EumsikGakChae, Vector3 point)
    {
        // objectTransform is applied first, then the object's localToWorldMatrix.
        return (EumsikGakChae.Object.trans.localToWorldMatrix * EumsikGakChae.objectTransform).MultiplyPoint(point);
    }

    private bool ButtonTouchFilter(MTouch touch)
    {
        RaycastHit hitInfo;
        // Only ButtonCollider is tested, up to 1000 units along the touch ray.
        return ButtonCollider.Raycast(touch.ToRay(), out hitInfo, 1000f);
    }

    private void ShakeTransform(Quaternion originalRotation, ref Quaternion targetShakeRotation, bool calculateShakeTime = false)
    {
        // The offset is built from the original rotation each time, so it never accumulates: with
        // ShakeRotationAmount 1.5, each axis lies within ±1.5 degrees.
        targetShakeRotation = originalRotation * Quaternion.Euler(GetShakeRange(), GetShakeRange(), GetShakeRange());

        if (calculateShakeTime)
            lastShakeTime = Time.time + ShakeFrequency;
    }

    private float GetShakeRange()
    {
        return UnityEngine.Random.Range(-ShakeRotationAmount, ShakeRotationAmount);
    }

    /// <summary>
    /// Adds every table food and collected liquid into fdInst through its AddCookingState methods,
    /// then divides each colour, taste and cooking field by the item count. When those methods sum
    /// their inputs, the fields become means: Salty values of 0.4 and 0.8 give 0.6. With zero items
    /// it returns and fdInst is left unchanged.
    /// </summary>
    private void CopyFoodCookValue(LiquidFoodInstance fdInst)
    {
        float foodCount = (float)(Singleton<EumsikJojulja>.Instance.tableFood.Count + jewsergiLqdGrp.Count);
        if (foodCount == 0)
        {
            return;
        }

        if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
        {
            foreach (EumsikGakChae EumsikGakChae in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                fdInst.AddCookingStateFromFoodinst(EumsikGakChae);
            }
        }

        if(jewsergiLqdGrp.Count != 0)
        {
            foreach (LiquidFoodInstance lqdFd in jewsergiLqdGrp)
            {
                fdInst.AddCookingStateFromLqdFoodinst(lqdFd);
            }
        }


        fdInst.LiquidColor /= foodCount;
        fdInst.LiquidBoiledColor /= foodCount;
        fdInst.LiquidFryedColor /= foodCount;
        fdInst.LiquidBakedColor /= foodCount;
        fdInst.LiquidDeepFryedColor /= foodCount;

        fdInst.foodEvalVal /= foodCount;

        fdInst.Salty /= foodCount;
        fdInst.Peppery /= foodCount;
        fdInst.Hot /= foodCount;
        fdInst.Sour /= foodCount;
        fdInst.Soy /= foodCount;
        fdInst.Ketchup /= foodCount;
        fdInst.Dressing /= foodCount;

        fdInst.Fryed /= foodCount;
        fdInst.Boiled /= foodCount;
        fdInst.Baked /= foodCount;
        fdInst.DeepFryed /= foodCount;
    }

    IEnumerator JewsergiClose()
    {
        state = State.ClosingLid;

        LidAnimator.CrossFade("JewsergiClose");
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.JuicerCloseLid, .8f);
        // Mixing begins only after the close clip has played in full.
        yield return new WaitForSeconds(LidAnimator["JewsergiClose"].length);

        state = State.Mixing;
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.JewsergiOn, .6f);
        ShakeParticle.Play();
        // The particle colour is set once, at the start of mixing.
        ShakeParticle.startColor = CalculateColor();

        liquidStream.startStream();
        cW.StartFilling();

        // The cup receives the averaged values once, before any contents are destroyed in
        // OnMixFinished.
        CopyFoodCookValue(jsCup.Instance);
        Singleton<GiguJojulja>.Instance.isBackAllowed = false;

        if (jewsergiLqdGrp.Count != 0 && jewsergiLqdGrp[0] != null)
        {
            jewsergiLqdGrp[0].Object.GetComponentInChildren<JewsergiWater>().StartFilling();
        }
        yield return null;
    }

    IEnumerator JewsergiCloseEmpty()
    {
        // Only the button moves back; the state is not touched.
        yield return new WaitForSeconds(0.2f);
        buttonTargetZ = 0.08065915f;
        yield return null;


    }

    IEnumerator PrepareForMixing()
    {
        // Sets PreMixing and releases every active food's drag.
        state = State.PreMixing;
        // Release Food
        foreach (var foodInstance in Singleton<EumsikJojulja>.Instance.GetActiveFood())
            foodInstance.Object.drag.ReleaseTouch();

        yield return null;
    }

    IEnumerator DelaySpawnFoodCo()
    {
        yield return new WaitForSeconds(1f);

        // A value of -1 means no automatic import.
        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);

            StartCoroutine(SpawnFoodCo());
        }
        yield return null;
    }

    IEnumerator SpawnFoodCo()
    {
        // Waits until the end of the frame before moving the spawned items.
        yield return new WaitForEndOfFrame();

        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
        {
            foreach (var fd in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                fd.Object.drag.ReleaseTouch();
                // Every table food is released and placed at spawnPos.
                fd.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            }
        }

        if(Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0)
        {
            // Only the first table liquid is moved.
            LiquidFoodInstance bananaMilk = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0];
            bananaMilk.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            bananaMilk.Object.drag.ReleaseTouch();
        }      

        StartCoroutine(DelayLimitCo());
        yield return null;
    }

    /// <summary>
    /// Overlapping runs share the flag: spawns at 0 s and 0.5 s set it true at 1.0 s, which ends
    /// the second run's block early.
    /// </summary>
    IEnumerator DelayLimitCo()
    {
        limitButton = false;
        yield return new WaitForSeconds(1f);
        limitButton = true;
    }
}
