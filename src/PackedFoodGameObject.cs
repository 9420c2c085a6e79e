/*
 * Drives one packaged ingredient on the table. Init links it to its data instance. Update and
 * FixedUpdate then move it toward a float target, toward the drag position, or beside the tool
 * once the drag has been released. The companion PackFoodDrag supplies curDragPos and isDragging,
 * and calls playAnim when its touch ends. playAnim starts the Fill coroutine, which plays the pack
 * animation and sound, spawns the flow and bowl objects, registers the food in EumsikJojulja's
 * lists and finally destroys this object. Liquid packs, eggs and other ingredients each take their
 * own branch.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PackedFoodGameObject : MonoBehaviour
{
    //Integration with Data
    public EumsikGakChae Instance;

    public delegate void OnPinchDelegate();
    [HideInInspector]
    public Transform trans;

    [HideInInspector]
    public bool floating = false;
    [HideInInspector]
    public bool eating = false;
    [HideInInspector]
    public int LastRenderQueue;
    [HideInInspector]
    public Vector3 Scale;
    [HideInInspector]
    public PackFoodDrag drag;
    [HideInInspector]
    public BoxCollider colBox;
    [HideInInspector]
    public float TestRadius;
    [HideInInspector]
    public bool falling = false;
    [HideInInspector]
    public bool destroying = false;

    private GameObject go;

    [HideInInspector]
    private EumsikJojulja EumsikJojulja;
    [HideInInspector]
    public bool attaching = false;
    [HideInInspector]
    public float zPosition = 0;

    Dictionary<int, EumsikGakChae> colliderToFoodInstance;

    public Vector3 floatPos;    //Vector for interpolating the float position.
    Vector3 floatPosTarget; //Assign the float position.

    Vector3 floatOffset;
    Vector3 renderScale;
    /// <summary>
    /// targetAttachScale is written by Start (0.5), StartFloat (0.07), StopFloat (1) and PickLiquid
    /// (0.2).
    /// </summary>
    public float attachScale = 1;
    public float targetAttachScale = 1;

    bool shrinking = false;
    private bool frozen = false;

    public bool quickInit = false;
    EumsikMulchae.OnPinchDelegate OnPinch;

    private Animation anim;
    public Color tgColor;
    public float multVal = 0;
    public bool isFilled;
    /// <summary>
    /// Prefabs and anchor points that Fill instantiates or positions against.
    /// </summary>
    public GameObject Flourmixture, FlourmixtureFlow, FlourmixtureFlowPoint, Milkmesh, EggMesh;

    /// <summary>
    /// Caches components and singletons and resets the flags. Init also calls it directly, so it
    /// has to stay safe to run more than once.
    /// </summary>
    void Start()
    {

        floating = false;
        eating = false;
        trans = transform;
        EumsikJojulja = EumsikJojulja.Instance;
        drag = GetComponent<PackFoodDrag>();
        colBox = GetComponent<BoxCollider>();
        TestRadius = 1.5f;
        go = gameObject;

        zPosition = 0;

        renderScale = Vector3.one;

        targetAttachScale = 0.5f;
        anim = GetComponent<Animation>();

    }




    /// <summary>
    /// Binds the data instance and the layer. It snaps both float positions to the current
    /// transform so the first Lerp starts where the object already is.
    /// </summary>
    internal void Init(EumsikGakChae instance, bool quickInit, IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
    {
		Debug.Log("Init!! " + instance.DisplayMesh);
        // Runs first so that trans exists before the float positions are read from it below.
        Start();

        Instance = instance;

        this.quickInit = quickInit;

        // Back-reference, so code holding the data instance can reach this scene object.
        Instance.packedObject = this;

        gameObject.layer = layer;


        floatPos = trans.position;
        floatPosTarget = trans.position;
    }
    /// <summary>
    /// Depth-first: sets this transform's layer, then recurses into every child, so the whole
    /// hierarchy ends up on one layer.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, layer);
        }
    }

    /// <summary>
    /// The default of -1 leaves the current layers unchanged. Any other value is applied to the
    /// root and all of its descendants.
    /// </summary>
    public void StartFloat(int Layer = -1)
    {
        if (Layer != -1)
        {
            gameObject.layer = Layer;
            ChangeLayersRecursively(trans, Layer);
        }

        floating = true;
        floatOffset = Vector3.zero;
        // Starts the float from the current position, so there is no jump.
        floatPos = trans.position;


        targetAttachScale = 0.07f;
    }

    /// <summary>
    /// While frozen, the call is ignored and the object keeps floating.
    /// </summary>
    public void StopFloat()
    {
        if (frozen)
        {
            return;
        }

        floating = false;

        targetAttachScale = 1;
    }

    /// <summary>
    /// Only moves the target. Update and FixedUpdate ease floatPos and the transform toward it over
    /// the following frames.
    /// </summary>
    public void FloatTo(Vector3 pos)
    {
        floatPosTarget = pos;
    }

    internal bool CheckValidObject()
    {
        return true;
    }
    public void IgnoreAttaching()
    {
        drag.ignoreAttaching = true;
    }

    /// <summary>
    /// While floating or eating, floatPos closes a fraction deltaTime*10 of the gap each frame. At
    /// 60 fps that is about 0.17, roughly a sixth of the remaining distance.
    /// </summary>
    void Update()
    {
        if (floating || eating)
        {
            floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10);
        }

    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime is the fixed step. With a step of 0.02 the factor is
    /// 0.02*100 = 2, which Lerp clamps to 1, so the transform lands exactly on floatPosTarget or on
    /// curDragPos.
    /// </summary>
    void FixedUpdate()
    {
        if (!drag.isDragging)
        {
            if (floating)
            {
                Vector3 newPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100);
                trans.position = newPos;
            }
            else
            {
				// Not floating and not released: the pack follows the drag position that
				// PackFoodDrag computes from the touch.
				Vector3 newPos = Vector3.Lerp(floatPos, drag.curDragPos, Time.deltaTime * 100);
                trans.position = newPos;
                
            }
        }
        else
        {
            // After release, isDragging is true and the pack drifts toward a point beside the
            // tool, shifted along x by toolGiguOffset and kept 0.01 above its own height. With t =
            // 0.02*3 = 0.06, it covers 6% of the gap each step.
            var tgVec = new Vector3(GiguJojulja.Instance.toolGigu.transform.position.x - toolGiguOffset, trans.position.y + 0.01f, GiguJojulja.Instance.toolGigu.transform.position.z);
            floatPos = Vector3.Lerp(floatPos, tgVec, Time.deltaTime * 3);
            trans.position = floatPos;
        }
    }

    /// <summary>
    /// Set to true as soon as Fill starts.
    /// </summary>
    public bool releaseFood = false;
    public float toolGiguOffset =  0.0f;
    /// <summary>
    /// Starts Fill by name, so SelectPop's StopAllCoroutines can cancel it. When there is more than
    /// one table liquid and a FryingPanController exists, it also fades the child HuraiPanWater. It
    /// then adds tgColor*0.2/2, a tenth of this pack's color, to the first table liquid.
    /// </summary>
    public void playAnim()
    {
        StartCoroutine("Fill");
       

        if (EumsikJojulja.Instance.tableLiquidFood.Count > 1 && FryingPanController.Instance != null)
        {
            transform.GetComponentInChildren<HuraiPanWater>().SetFade();
            EumsikJojulja.Instance.tableLiquidFood[0].Object.tgColor += tgColor * 0.2f / 2;

        }

    }


    /// <summary>
    /// Stops Fill and any other running coroutine. An interrupted Fill never reaches its Destroy,
    /// so the pack stays in the scene.
    /// </summary>
    public void SelectPop()
    {
        StopAllCoroutines();
    }



    internal void StartAttach()
    {
        attaching = true;
    }

    internal void CancelAttach(bool withSoundFx = true)
    {
        attaching = false;
    }



    /// <summary>
    /// Invokes OnPinch only when a handler is assigned. The null check makes the call harmless
    /// otherwise.
    /// </summary>
    public void OnPinchResolved()
    {
        if (OnPinch == null)
        {
            return;
        }

        OnPinch();
    }

    /// <summary>
    /// TransformDirection rotates rootAABBCenter into world orientation without adding the
    /// position. The result is then combined with Scale through Maegae3.UnitaryMul.
    /// </summary>
    public Vector3 GetCenter()
    {
        return Maegae3.UnitaryMul(trans.TransformDirection(Instance.rootAABBCenter), Scale);
    }

    /// <summary>
    /// Each branch waits on animation clip lengths so that spawned objects appear in step with the
    /// pack's motion. Every branch that completes ends by destroying this object.
    /// </summary>
    IEnumerator Fill()
    {
        Debug.Log("startFill!!");
        releaseFood = true;
        // Liquid pack: pour sound, then the tilt animation, then the stream and the bowl liquid.
        if (Instance.OriginBlueprint.isLiquidPack)
        {
            SoriJojulja.Instance.PlayEffect(PicaSoriJungsim.Instance.FlowLiquid, 0.3f);
            GetComponent<Animation>().Play("flourPack_flow_v01");
            // Waits the full tilt clip, so the stream appears only once the pack is tipped.
            yield return new WaitForSeconds(GetComponent<Animation>().GetClip("flourPack_flow_v01").length );
            // The stream is parented to the flow point, so it follows the pack. The -0.004 x shift
            // applies only to liquids.
            GameObject flowComponent = Instantiate(FlourmixtureFlow, FlourmixtureFlowPoint.transform.position + new Vector3(-0.004f, 0f), FlourmixtureFlow.transform.localRotation, FlourmixtureFlowPoint.transform);
            flowComponent.transform.localRotation = Quaternion.Euler(45, 270, -20);
            flowComponent.transform.GetComponent<MeshRenderer>().material.color = Instance.OriginBlueprint.LiquidColor;
            // Without a GasRangeJojulja the coroutine ends after the stream, and the pack is not
            // destroyed.
            if (GasRangeJojulja.Instance != null)
            {
                GameObject flour = Instantiate(Milkmesh, GasRangeJojulja.Instance.mxBowl.transform.position + new Vector3(0, -0.04f, 0), Flourmixture.transform.rotation, GasRangeJojulja.Instance.mxBowl.mixtureHolder.transform);
                flour.transform.localScale = new Vector3(0.11f, 0.1f, 0.11f);
                flour.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().material.color = Instance.OriginBlueprint.LiquidColor;

                // The bowl liquid cannot be dragged or rescaled. It runs its own Fill animation.
                LiquidFoodGameObject lqdObj = flour.GetComponent<LiquidFoodGameObject>();

                lqdObj.attachScaleDisable = true;
                lqdObj.dragDisable = true;

                lqdObj.StartCoroutine("Fill");

                // The bowl liquid gets a fresh data instance from its MilkWater child, tinted to
                // match the pack.
                lqdObj.Instance = flour.transform.GetChild(0).GetComponent<MilkWater>().GenerateInstance();


                lqdObj.Instance.SetColor(Instance.OriginBlueprint.LiquidColor);

                // The Contains check keeps one data instance from being registered twice in the
                // bowl's liquid group.
                if (GasRangeJojulja.Instance != null && !GasRangeJojulja.Instance.bowlLqdGrp.Contains(flour.GetComponent<LiquidFoodGameObject>().Instance))
                {
                    Debug.Log("liquidAdd!!!!");
                    GasRangeJojulja.Instance.bowlLqdGrp.Add(flour.GetComponent<LiquidFoodGameObject>().Instance);
                }

                // The pack is destroyed only after the bowl's "flow" clip finishes.
                yield return new WaitForSeconds(flour.GetComponent<Animation>().GetClip("flow").length);
                Destroy(gameObject);

            }
        }
        else
        {
            // Egg: the pack is hidden, a cracking egg plays at the tool's spawn point, and the egg
            // mesh falls into MixerController's bowl rather than GasRangeJojulja's.
            if (Instance.OriginBlueprint.Type == EumsikJongryu.EGG)
            {


                // Yields one frame before the sound and spawning.
                yield return new WaitForEndOfFrame();
                Debug.Log("egg!");

                    SoriJojulja.Instance.PlayEffect(PicaSoriJungsim.Instance.eggBroke, 0.3f);
               
                GetComponent<Renderer>().enabled = false;

                GameObject eggObj = Instantiate(EumsikJojulja.Instance.eggPrefab);
                eggObj.gameObject.layer = 13;
                eggObj.transform.position = GiguJojulja.Instance.spawnPos.position + new Vector3(0, 0.075f);
                eggObj.GetComponent<Animation>().Play("OpenEgg");
                GameObject flour = Instantiate(EggMesh, MixerController.Instance.mxBowl.transform.position + new Vector3(0, 0.01f), EggMesh.transform.rotation, MixerController.Instance.mxBowl.mixtureHolder.transform);
                flour.transform.localScale = new Vector3(0.04f, 0.1f, 0.04f);

                // Registers the egg in tableFood and raises the mixer's alert flag before the fall
                // animation plays.
                EumsikJojulja.Instance.tableFood.Add(Instance);
                MixerController.Instance.alertOn = true;
                flour.GetComponent<Animation>().Play("fall");

                // The cracked egg and the pack are both removed only when the "fall" clip ends.
                yield return new WaitForSeconds(flour.GetComponent<Animation>().GetClip("fall").length);
                Destroy(eggObj);

                Destroy(gameObject);

            }
            else
            {
                // Dry ingredient: the same tilt as a liquid, with a 0.2 second longer wait before
                // the stream appears.
                SoriJojulja.Instance.PlayEffect(PicaSoriJungsim.Instance.flourFalling, 0.3f);
                GetComponent<Animation>().Play("flourPack_flow_v01");
                           yield return new WaitForSeconds(GetComponent<Animation>().GetClip("flourPack_flow_v01").length + 0.2f);
                GameObject flowComponent = Instantiate(FlourmixtureFlow, FlourmixtureFlowPoint.transform.position, FlourmixtureFlow.transform.localRotation, FlourmixtureFlowPoint.transform);
                flowComponent.transform.localRotation = Quaternion.Euler(45, 270, -20);
                flowComponent.transform.GetComponent<MeshRenderer>().material.color = Instance.OriginBlueprint.LiquidColor;
                if (GasRangeJojulja.Instance != null)
                {
                    GameObject flour = Instantiate(Flourmixture, GasRangeJojulja.Instance.mxBowl.transform.position, Flourmixture.transform.rotation, GasRangeJojulja.Instance.mxBowl.mixtureHolder.transform);
                    flour.transform.localScale = new Vector3(0.06f, 0.1f, 0.06f);
                    flour.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().material.color = Instance.OriginBlueprint.LiquidColor;

                    // Unlike liquids, dry ingredients go into tableFood instead of the bowl's
                    // liquid group.
                    EumsikJojulja.Instance.tableFood.Add(Instance);

                    flour.GetComponent<Animation>().Play("flow");

                    yield return new WaitForSeconds(flour.GetComponent<Animation>().GetClip("flow").length);
                    Destroy(gameObject);

                }
            }
        }
        yield return null;
    }
    /// <summary>
    /// After 0.2 seconds, sets the attach scale target to 0.2 and clears isFilled.
    /// </summary>
    IEnumerator PickLiquid()
    {
        yield return new WaitForSeconds(0.2f);
        targetAttachScale = 0.2f;

        isFilled = false;




        yield return null;
    }





}
