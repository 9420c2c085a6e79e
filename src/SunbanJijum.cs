/*
 * Holds food and liquid items as children of this object, handles touches on its collider, and
 * moves items onto it from other holders or out of it into the world. Subclasses supply the
 * abstract Add and Detach members, and the protected AddTrayFood, AddTrayTulFood and AddTrayLiquid
 * helpers are there for them to use. TrayFoods and TrayLiquidFoods hold the contents and are
 * shared by rendering, touch handling, the Spawn methods and the Add methods. Start must run
 * before touches arrive, because it caches Col, which both touch filters raycast against, and
 * registers OnTouch with the TouchSystem. A press on a non-empty holder runs the LongPress
 * coroutine, which hands one touch to every item so that they all drag together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections;

public abstract class SunbanJijum : MonoBehaviour
{
    // 음식 밥판 잡기
    protected Collider Col;
    /// <summary>
    /// The touch claimed on this holder's body. It is kept across OnTouch calls until it is
    /// released or stops passing TouchFilter.
    /// </summary>
    private MTouch touch;

    /// <summary>
    /// Solid food items parented to this transform. Start and every Add path create the list
    /// lazily, so items added before Start are kept.
    /// </summary>
    protected List<SunbanEumsik> TrayFoods;
    protected List<TrayLiquidFood> TrayLiquidFoods;
    protected List<TrayLiquidFood> TrayPackFoods;
    protected List<TrayLiquidFood> TrayCanFoods;

    /// <summary>
    /// The bare press that may become a long press. LongPress replaces it with its Hold-state
    /// filter result, and OnTouch clears it on release.
    /// </summary>
    private MTouch foodTouch;

    /// <summary>
    /// True from the start of LongPress until the hold check fails or StopLongPress runs. While it
    /// is true, OnTouch starts no new food touch.
    /// </summary>
    private bool longPressing;
    private Vector3 foodTouchOriginalPosition;

    private SunbanEumsik touchingFood;
    private TrayLiquidFood touchingTrayLiquidFood;

    // Variable representing the time the plate moved to this table.
    private float startTime;

    public float TouchDelay; // seconds that a plate won't respond touch
    /// <summary>
    /// Called by AddFood(SunbanEumsik) and AddLiquidFood(TrayLiquidFood) on the item's previous
    /// holder before it is reparented here.
    /// </summary>
    internal abstract void DetachFood(SunbanEumsik SunbanEumsik);
    internal abstract void DetachLiquid(TrayLiquidFood liquid);

    /// <summary>
    /// Creation entry points that subclasses implement. The shared instantiation, scatter and
    /// sub-part copying live in the protected helpers below.
    /// </summary>
    public abstract SunbanEumsik AddFood(EumsikMulchae fgo, float extraRotation = 0, float extraPosition = 0, bool isJubangTableFood = false, bool fastMove = false);
    public abstract SunbanEumsik AddChocolateFood(EumsikMulchae fgo, float extraRotation = 0, float extraPosition = 0, bool isJubangTableFood = false, bool fastMove = false, int chocolateIdx = 0, int chocolateFCount = 0);
    public abstract SunbanEumsik AddTulFood();
    public abstract TrayLiquidFood AddLiquidFood(Color color, CupWater cw, float extraRotation = 0);

    public abstract TrayLiquidFood AddLiquidFood(LiquidFoodInstance lqdFinst, LiquidFoodGameObject lFgo, float extraRotation = 0);
    public abstract TrayLiquidFood AddLiquidFood(LiquidFoodInstance lqdFinst, float extraRotation = 0);

    /// <summary>
    /// Set by AddFood(EumsikGakChae) when it is given a JubangTable item. Once set, OnTouch returns
    /// at once for the rest of this component's life, because nothing here clears it.
    /// </summary>
    private bool isJubangTable = false;

    /// <summary>
    /// A running seed for AddTrayFood's scatter. Each added item adds its sibling index, so
    /// placements can be repeated for the same sequence of additions.
    /// </summary>
    public int randomSeed = 0;

    /// <summary>
    /// Lists are created only if still null, so content added by an Add call that ran before Start
    /// survives. OnTouch is registered last, after Col is cached, because its filters depend on
    /// Col.
    /// </summary>
    protected virtual void Start()
    {
        startTime = Time.time;
        Col = GetComponent<Collider>();

        if (TrayFoods == null)
        {
            TrayFoods = new List<SunbanEumsik>();
        }

        if (TrayLiquidFoods == null)
        {
            TrayLiquidFoods = new List<TrayLiquidFood>();
        }

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
    }

    /// <summary>
    /// Threads one running render index, starting at EumsikJojulja.RenderBase, through every food
    /// and then every liquid, so liquids always come after foods. Each item may advance both the
    /// index and the caller's topRenderQueue through the ref parameters.
    /// </summary>
    public void Render(ref int topRenderQueue)
    {
        int eumsikIndex = EumsikJojulja.RenderBase;

        foreach (SunbanEumsik eumsik in TrayFoods)
        {
            eumsik.Render(ref eumsikIndex, ref topRenderQueue);
        }
        foreach (TrayLiquidFood liquid in TrayLiquidFoods)
        {
            liquid.Render(ref eumsikIndex, ref topRenderQueue);
        }

        if (TrayFoods.Count <= 1)
        {
            return;
        }

        for (int i = 1; i < TrayFoods.Count; i++)
        {
            SunbanEumsik eumsik = TrayFoods[i];
        }
    }

    /// <summary>
    /// Called by the TouchSystem each time it delivers touches. Two claims are tracked: touch, for
    /// a touch that carries a food object over the body, and foodTouch, for a bare press that may
    /// become a long press. The release check on foodTouch at the end runs on every call, whichever
    /// branch was taken.
    /// </summary>
    public void OnTouch(List<MTouch> touches)
    {
        if (isJubangTable)
        {
            return;
        }
        if (touch == null)
        {
            // Claims a touch only if its UserData is one of the three food types and its ray hits
            // this collider. Marking it Used happens only on a successful claim.
            touch = TouchSystem.FilterTouch(touches, TouchFilter, true);
            if (touch != null)
            {
                touch.Used = true;
            }
            else
            {
                // An empty holder never starts a long press. A press only counts when at least one
                // food or liquid is present.
                if (TrayLiquidFoods.Count != 0 || TrayFoods.Count != 0)
                {
                    // Only one long press at a time. longPressing stays true while items are being
                    // dragged, even after this branch could otherwise run again.
                    if (!longPressing && foodTouch == null)
                    {
                        foodTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter2, false);
                        if (foodTouch != null)
                        {
                            // Records the touch's world point on a plane at the TrayShelf z minus
                            // 2.
                            foodTouchOriginalPosition = foodTouch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2);
                            foodTouch.Used = true;
                            // Stopping by name first means a re-press never leaves two LongPress
                            // coroutines running, because both are started by the same string.
                            StopCoroutine("LongPress");
                            StartCoroutine("LongPress");
                        }
                    }
                }
            }
        }
        else
        {
            // The claim on the body touch is dropped here, so on the next call a new touch can be
            // claimed.
            if (touch.State == MTouchState.Release)
            {
                // On release, do NOT set used = false
                touch = null;
            }
            else if (!TouchFilter(touch))
            {
                // User dragged outside of the plate.
                touch = null;
            }
        }

        if (foodTouch == null)
        {
            return;
        }

        // A release before the 0.1 s wait in LongPress ends cancels the coroutine, so no drag
        // starts. A release after the drag has started just resets longPressing.
        if (foodTouch.State == MTouchState.Release)
        {
            foodTouch = null;
            StopLongPress();
        }
    }

    private void StopLongPress()
    {
        StopCoroutine("LongPress");
        longPressing = false;
    }

    /// <summary>
    /// Accepts a touch only when it carries an EumsikMulchae, SunbanEumsik or TrayLiquidFood and
    /// its SunbanCamera ray hits Col within 1000 units. Any other touch is rejected without a
    /// raycast.
    /// </summary>
    private bool TouchFilter(MTouch filterTouch)
    {
        if (filterTouch.UserData is EumsikMulchae || filterTouch.UserData is SunbanEumsik || filterTouch.UserData is TrayLiquidFood)
        {
            RaycastHit hit;
            return Col.Raycast(filterTouch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hit, 1000);
        }
        return false;
    }

    /// <summary>
    /// Uses the same 1000-unit raycast as TouchFilter but skips the UserData check, so any finger
    /// over the collider passes. It is used for presses and for the hold check.
    /// </summary>
    private bool TouchFilter2(MTouch filterTouch)
    {
        RaycastHit hit;
        return Col.Raycast(filterTouch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hit, 1000);
    }

    /// <summary>
    /// Moves a food from this holder into the world under the touch. The world point comes from the
    /// touch at ground depth on the camera plane, and ground depth is 0 when no GiguJojulja
    /// singleton exists. The item leaves TrayFoods and the table list before CreateFood receives
    /// the touch, and the touch is released only after creation.
    /// </summary>
    internal void SpawnFood(SunbanEumsik SunbanEumsik, MTouch foodTouch)
    {
        float terrainDepth = 0f;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            terrainDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
        }
        Vector3 worldPoint = foodTouch.ScreenPositionAtDepthOnCameraPlane(terrainDepth, Singleton<SunbanCamera>.Instance.getCam());

        TrayFoods.Remove(SunbanEumsik);

        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(SunbanEumsik.Instance);

        Singleton<EumsikJojulja>.Instance.CreateFood(SunbanEumsik.Instance, foodTouch, worldPoint, SunbanEumsik.transform.rotation, false, false, 10); //is new Food 조건에  못들어감..

        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
    }
    /// <summary>
    /// Same as SpawnFood, but the new food is created at Vector3.zero instead of under the touch.
    /// </summary>
    internal void SpawnFoodI(SunbanEumsik SunbanEumsik, MTouch foodTouch)
    {
        float terrainDepth = 0f;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            terrainDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
        }
        Vector3 worldPoint = Vector3.zero;

        TrayFoods.Remove(SunbanEumsik);

        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(SunbanEumsik.Instance);

        Singleton<EumsikJojulja>.Instance.CreateFood(SunbanEumsik.Instance, foodTouch, worldPoint, SunbanEumsik.transform.rotation, false, false, 10); //is new Food 조건에  못들어감..

        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
    }
    /// <summary>
    /// Unlike the food variant, this keeps the liquid's current world position rather than
    /// projecting the touch, so no ground depth is needed.
    /// </summary>
    internal void SpawnLiquid(TrayLiquidFood liquid, MTouch foodTouch)
    {
        Debug.Log("spawnLioquid!!");
        TrayLiquidFoods.Remove(liquid);

        Singleton<EumsikJojulja>.Instance.RemoveFromTableLiquid(liquid.Instance);

        Singleton<EumsikJojulja>.Instance.CreateLiquid(liquid.Instance, foodTouch, liquid.transform.position, liquid.transform.rotation, false, false, 10); //is new Food 조건에  못들어감..

        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
    }
    /// <summary>
    /// Same as SpawnLiquid but created at Vector3.zero. The final log reports how many entries
    /// EumsikJojulja.tableLiquidFood holds after creation.
    /// </summary>
    internal void SpawnLiquidI(TrayLiquidFood liquid, MTouch foodTouch)
    {
        Debug.Log("spawnLioquid!!");
        TrayLiquidFoods.Remove(liquid);

        Singleton<EumsikJojulja>.Instance.RemoveFromTableLiquid(liquid.Instance);
        Vector3 worldPoint = Vector3.zero;
        Singleton<EumsikJojulja>.Instance.CreateLiquid(liquid.Instance, foodTouch, worldPoint, liquid.transform.rotation, false, false, 10); //is new Food 조건에  못들어감..

        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
        Debug.Log("spawnLioquid!!" + Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count);
    }
    /// <summary>
    /// Uses the same removal and creation order as SpawnFood, but calls CreatePack. The packed
    /// object then gets the instance's DisplayMesh and the blueprint texture.
    /// </summary>
    internal void SpawnPackFood(SunbanEumsik SunbanEumsik, MTouch foodTouch)
    {
        float terrainDepth = 0f;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            terrainDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
        }
        Vector3 worldPoint = foodTouch.ScreenPositionAtDepthOnCameraPlane(terrainDepth, Singleton<SunbanCamera>.Instance.getCam());
        TrayFoods.Remove(SunbanEumsik);
        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(SunbanEumsik.Instance);

        Singleton<EumsikJojulja>.Instance.CreatePack(SunbanEumsik.Instance, foodTouch, worldPoint, SunbanEumsik.transform.rotation, false, false, 10); //is new Food 조건에  못들어감..

        // These two lines need Instance.packedObject to be set once CreatePack returns, with a
        // MeshFilter and a Renderer on it; otherwise GetComponent access throws. Reading
        // Renderer.material gives that renderer its own material instance.
        SunbanEumsik.Instance.packedObject.GetComponent<MeshFilter>().sharedMesh = SunbanEumsik.Instance.DisplayMesh;
        SunbanEumsik.Instance.packedObject.GetComponent<Renderer>().material.SetTexture("_MainTex", SunbanEumsik.Instance.OriginBlueprint.Texture.GetTexture());
        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
    }
    /// <summary>
    /// The Vector3.zero variant of SpawnPackFood. It does not copy the mesh or texture onto
    /// packedObject.
    /// </summary>
    internal void SpawnPackFoodI(SunbanEumsik SunbanEumsik, MTouch foodTouch)
    {
        float terrainDepth = 0f;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            terrainDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
        }

        TrayFoods.Remove(SunbanEumsik);
        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(SunbanEumsik.Instance);

        Vector3 worldPoint = Vector3.zero;
        Singleton<EumsikJojulja>.Instance.CreatePack(SunbanEumsik.Instance, foodTouch, worldPoint, SunbanEumsik.transform.rotation, false, false, 10); //is new Food 조건에  못들어감..
        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
    }

    /// <summary>
    /// The can counterpart of SpawnPackFood. Only the blueprint texture is copied, onto
    /// Instance.canObject, which must exist after CreateCan.
    /// </summary>
    internal void SpawnCanFood(SunbanEumsik SunbanEumsik, MTouch foodTouch)
    {
        float terrainDepth = 0f;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            terrainDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
        }
        Vector3 worldPoint = foodTouch.ScreenPositionAtDepthOnCameraPlane(terrainDepth, Singleton<SunbanCamera>.Instance.getCam());
        TrayFoods.Remove(SunbanEumsik);
        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(SunbanEumsik.Instance);

        Singleton<EumsikJojulja>.Instance.CreateCan(SunbanEumsik.Instance, foodTouch, worldPoint, SunbanEumsik.transform.rotation, false, false, 10); //is new Food 조건에  못들어감..

        SunbanEumsik.Instance.canObject.GetComponent<Renderer>().material.SetTexture("_MainTex", SunbanEumsik.Instance.OriginBlueprint.Texture.GetTexture());
        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
    }
    /// <summary>
    /// The Vector3.zero variant of SpawnCanFood, with no texture copy.
    /// </summary>
    internal void SpawnCanFoodI(SunbanEumsik SunbanEumsik, MTouch foodTouch)
    {
        float terrainDepth = 0f;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            terrainDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
        }
        Vector3 worldPoint = Vector3.zero;
        TrayFoods.Remove(SunbanEumsik);
        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(SunbanEumsik.Instance);

        Singleton<EumsikJojulja>.Instance.CreateCan(SunbanEumsik.Instance, foodTouch, worldPoint, SunbanEumsik.transform.rotation, false, false, 10); //is new Food 조건에  못들어감..
        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
    }
    /// <summary>
    /// Creates the item with a fixed -90 degree Y rotation instead of the item's own rotation,
    /// passes 13 instead of 10, and hands over tulObj. Destroy is deferred by Unity to the end of
    /// the frame, so tulObj is still usable inside CreateTul.
    /// </summary>
    internal void SpawnTulFood(SunbanEumsik SunbanEumsik, MTouch foodTouch, GameObject tulObj)
    {
        Debug.Log("SpawnTulFood");
        float terrainDepth = 0f;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            terrainDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
        }
        Vector3 worldPoint = foodTouch.ScreenPositionAtDepthOnCameraPlane(terrainDepth, Singleton<SunbanCamera>.Instance.getCam());
        TrayFoods.Remove(SunbanEumsik);
        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(SunbanEumsik.Instance);

        Singleton<EumsikJojulja>.Instance.CreateTul(SunbanEumsik.Instance, foodTouch, worldPoint, Quaternion.Euler(new Vector3(0, -90, 0)), false, false, 13, tulObj); //is new Food 조건에  못들어감..
        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
        Destroy(tulObj);
    }
    /// <summary>
    /// The Vector3.zero variant of SpawnTulFood. It also destroys tulObj after release.
    /// </summary>
    internal void SpawnTulFoodI(SunbanEumsik SunbanEumsik, MTouch foodTouch, GameObject tulObj)
    {
        Debug.Log("SpawnTulFood");
        float terrainDepth = 0f;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            terrainDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
        }
        Vector3 worldPoint = Vector3.zero;
        TrayFoods.Remove(SunbanEumsik);
        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(SunbanEumsik.Instance);

        Singleton<EumsikJojulja>.Instance.CreateTul(SunbanEumsik.Instance, foodTouch, worldPoint, Quaternion.Euler(new Vector3(0, -90, 0)), false, false, 13, tulObj); //is new Food 조건에  못들어감..
        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
        Destroy(tulObj);
    }
    /// <summary>
    /// Only removes the item from TrayFoods. The GameObject stays alive and parented here.
    /// </summary>
    internal void RemoveFood(SunbanEumsik SunbanEumsik)
    {
        TrayFoods.Remove(SunbanEumsik);
    }

    /// <summary>
    /// Returns the live list, not a copy. Changes made by the caller change this holder's contents,
    /// and a Spawn call during the caller's foreach would throw.
    /// </summary>
    public List<SunbanEumsik> GetTrayFoods()
    {
        return TrayFoods;
    }

    public List<TrayLiquidFood> GetTrayLiquids()
    {
        return TrayLiquidFoods;


    }

    /// <summary>
    /// Moves an existing item here from the holder named by its Spot, which must be non-null. An
    /// item already on this holder is left alone, so a duplicate add never puts it in the list
    /// twice.
    /// </summary>
    internal void AddFood(SunbanEumsik SunbanEumsik)
    {

        if (SunbanEumsik.Spot == this)
        {
            return;
        }
        // detach
        SunbanEumsik.Spot.DetachFood(SunbanEumsik);

        SunbanEumsik.SwitchPlate(this);
        TrayFoods.Add(SunbanEumsik);
        SunbanEumsik.transform.parent = transform;
        Singleton<EumsikJojulja>.Instance.ClearFoodInstance(SunbanEumsik.Instance);
    }

    /// <summary>
    /// The liquid counterpart of AddFood(SunbanEumsik), with the same no-op when the liquid is
    /// already here.
    /// </summary>
    internal void AddLiquidFood(TrayLiquidFood liquid)
    {

        if (liquid.Spot == this)
        {
            return;
        }
        // detach
        liquid.Spot.DetachLiquid(liquid);

        liquid.SwitchPlate(this);
        TrayLiquidFoods.Add(liquid);
        liquid.transform.parent = transform;
        Singleton<EumsikJojulja>.Instance.ClearLiquidInstance(liquid.Instance);
    }

    /// <summary>
    /// Builds a new item from TrayFoodPrefab at scale 0.2, at the local origin with a 90 degree Y
    /// turn. Pack and can blueprints override that pose to lie on their side, with the item at x
    /// -0.02 while its initPos is recorded as x 0.015. When both flags are set, the can pose wins
    /// because it is applied last.
    /// </summary>
    internal void AddFood(EumsikGakChae instance,
        float extraRotation = 0,
        bool isJubangTableFood = false,
        bool fastMove = false)
    {
        SunbanEumsik notReadySunbanEumsik = (Instantiate(Singleton<SunbanJojulja>.Instance.TrayFoodPrefab) as GameObject).GetComponent<SunbanEumsik>();

        // A JubangTable item moves onto that controller's layer and also switches this holder's
        // touch handling off through isJubangTable.
        if (isJubangTableFood)
        {
            notReadySunbanEumsik.gameObject.layer = Singleton<JubangTableController>.Instance.JTLayer;
            isJubangTable = true;
        }
        notReadySunbanEumsik.Init(instance, this, 0.2f, isJubangTableFood);
        notReadySunbanEumsik.transform.parent = transform;
        notReadySunbanEumsik.transform.localRotation = Quaternion.Euler(0, 90, 0);
        notReadySunbanEumsik.transform.localPosition = Vector3.zero;
        if (instance.OriginBlueprint.isPack)
        {
            notReadySunbanEumsik.transform.localRotation = Quaternion.Euler(90, 0, 90);
            notReadySunbanEumsik.transform.localPosition = new Vector3(-0.02f, 0, 0);
            notReadySunbanEumsik.initPos = new Vector3(0.015f, 0, 0);
        }

        if (instance.OriginBlueprint.isCan)
        {
            notReadySunbanEumsik.transform.localRotation = Quaternion.Euler(-270, 0, 90);
            notReadySunbanEumsik.transform.localPosition = new Vector3(-0.02f, 0, 0);
            notReadySunbanEumsik.initPos = new Vector3(0.015f, 0, 0);
        }

        if (TrayFoods == null)
        {
            TrayFoods = new List<SunbanEumsik>();
        }

        TrayFoods.Add(notReadySunbanEumsik);
    }

    /// <summary>
    /// Instantiates a tray copy of fgo, initialises it with fgo's x scale, scatters it, applies the
    /// chocolate layout or togo box when they apply, and copies fgo's child parts into its
    /// instance.
    /// </summary>
    protected SunbanEumsik AddTrayFood(EumsikMulchae fgo, float extraRotation = 0,
       float extraPosition = 0, int chocolateIdx = 0, int chocolateFcount = 0
       )
    {
        // just add it, it has its own position calculated somewhere else.
        SunbanEumsik tf = Instantiate(Singleton<SunbanJojulja>.Instance.TrayFoodPrefab, fgo.trans.position,
            Quaternion.Euler(Maegae3.New(Vector2.zero, fgo.trans.eulerAngles.z + extraRotation))).GetComponent<SunbanEumsik>();

        tf.Init(fgo.Instance, this, fgo.Scale.x, false);
        tf.transform.parent = transform;


        // random tray items position
        randomSeed += tf.transform.GetSiblingIndex();

        // The count is read before this item is added, so the first item on an empty holder sits
        // exactly at (0, 0.005, 0). Later items land within 0.01 of the centre.
        float radius = TrayFoods == null || TrayFoods.Count == 0 ? 0f : 0.01f;
        // Setting Random.seed reseeds Unity's global generator. Position and rotation use seeds
        // 189 apart, and Random calls elsewhere continue from the last seed.
        UnityEngine.Random.seed = randomSeed;
        Vector3 randomPos = UnityEngine.Random.insideUnitCircle * radius;

        tf.transform.localPosition = new Vector3(randomPos.x, 0.005f, randomPos.y);
        tf.initPos = new Vector3(randomPos.x, 0.005f, randomPos.y);
        UnityEngine.Random.seed = randomSeed + 189;
        float randRot = UnityEngine.Random.Range(-180f, 180f);
        tf.transform.localRotation = Quaternion.Euler(0, randRot, 0);

        // Chocolate items drop the random yaw for a fixed 90 degrees and take a slot set by
        // chocolateFcount and chocolateIdx. For example, a count of 2 with index 2 gives (0.0046,
        // 0, 0.0005).
        if (tf.Instance.isChocolateFood)
        {
            tf.transform.localRotation = Quaternion.Euler(0, 90, 0);

            tf.isChocolateFood = true;

            // With four pieces, indices 1 to 4 fill a 2-by-2 grid. Three pieces use the first
            // three of those slots. A count or index outside these cases keeps the scattered
            // position at height 0.005.
            if (chocolateFcount == 4)
            {
                tf.localScale = 1;
                switch (chocolateIdx)
                {
                    case 1:
                        tf.transform.localPosition = new Vector3(-0.0052f, 0, -0.0046f);
                        tf.initPos = new Vector3(-0.0052f, 0, -0.0046f);
                        break;
                    case 2:
                        tf.transform.localPosition = new Vector3(0.0046f, 0, -0.0049f);
                        tf.initPos = new Vector3(0.0046f, 0, -0.0049f);
                        break;
                    case 3:
                        tf.transform.localPosition = new Vector3(-0.0052f, 0, 0.0064f);
                        tf.initPos = new Vector3(-0.0052f, 0, 0.0064f);
                        break;
                    case 4:
                        tf.transform.localPosition = new Vector3(0.0046f, 0, 0.0064f);
                        tf.initPos = new Vector3(0.0046f, 0, 0.0064f);
                        break;
                }
            }
            else if (chocolateFcount == 3)
            {
                tf.localScale = 1;
                switch (chocolateIdx)
                {
                    case 1:
                        tf.transform.localPosition = new Vector3(-0.0052f, 0, -0.0046f);
                        tf.initPos = new Vector3(-0.0052f, 0, -0.0046f);
                        break;
                    case 2:
                        tf.transform.localPosition = new Vector3(0.0046f, 0, -0.0049f);
                        tf.initPos = new Vector3(0.0046f, 0, -0.0049f);
                        break;
                    case 3:
                        tf.transform.localPosition = new Vector3(-0.0052f, 0, 0.0064f);
                        tf.initPos = new Vector3(-0.0052f, 0, 0.0064f);
                        break;
                }
            }
            else if (chocolateFcount == 2)
            {
                tf.localScale = 1;
                switch (chocolateIdx)
                {
                    case 1:
                        tf.transform.localPosition = new Vector3(-0.0052f, 0, 0.008f);
                        tf.initPos = new Vector3(-0.0052f, 0, 0.008f);
                        break;
                    case 2:
                        tf.transform.localPosition = new Vector3(0.0046f, 0, 0.0005f);
                        tf.initPos = new Vector3(0.0046f, 0, 0.0005f);
                        break;
                }
            }
            else if (chocolateFcount == 1)
            {
                tf.localScale = 1;
                switch (chocolateIdx)
                {
                    case 1:
                        tf.transform.localPosition = new Vector3(-0.0052f, 0, -0.0046f);
                        tf.initPos = new Vector3(-0.0052f, 0, -0.0046f);
                        break;
                }
            }
        }

        // Only the item that is both deco and chocolate with chocoIdx 1 gets a box. The box is a
        // sibling under this holder, not a child of the item.
        if (tf.Instance.isDecoFood && tf.Instance.isChocolateFood && tf.Instance.chocoIdx == 1)
        {
            GameObject togo = UnityEngine.Object.Instantiate(Singleton<EumsikJojulja>.Instance.togoBox, tf.transform.position, tf.transform.rotation, tf.transform.parent);
            togo.transform.localPosition = new Vector3(0f, 0.0077f, 0.0015f);
            togo.transform.localRotation = Quaternion.Euler(new Vector3(0f, -180f, 0f));
            // GetChild assumes the togoBox prefab's hierarchy: children 0 to 2 and 3/0 take the
            // box texture, and 3/0/0 takes the ribbon texture. A different layout would throw or
            // texture the wrong parts.
            togo.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.curTogoBoxTexture);
            togo.transform.GetChild(1).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.curTogoBoxTexture);
            togo.transform.GetChild(2).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.curTogoBoxTexture);
            togo.transform.GetChild(3).GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.curTogoBoxTexture);
            togo.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.curTogoBoxRibbonTexture);
            togo.GetComponent<TogoBox>().SetOpen();
            // The recursive change runs first so that the next two lines can override children 0
            // and 1 to layer 10. In the other order they would be reset to "tray".
            MathHelperDonut.ChangeLayersRecursively(togo.transform, "tray");
            togo.transform.GetChild(0).gameObject.layer = 10;
            togo.transform.GetChild(1).gameObject.layer = 10;
        }

        // Each child of fgo adds at most one entry to subFoodInstances, chosen by the first
        // matching component in this order. Each entry stores a matrix built from the child's
        // local transform. Children with none of these components are skipped.
        if (fgo.transform.childCount > 0)
        {
            for (int i = 0; i < fgo.transform.childCount; i++)
            {
                if (fgo.transform.GetChild(i).GetComponent<EumsikMulchae>() != null)
                {
                    Debug.Log("EumsikMulchae!!");
                    // An existing EumsikMulchae child reuses its own instance. Every other kind
                    // gets a fresh instance from the relevant blueprint.
                    EumsikGakChae childInstance = fgo.transform.GetChild(i).GetComponent<EumsikMulchae>().Instance;
                    childInstance.subFoodMatrix = Matrix4x4.TRS(fgo.transform.GetChild(i).transform.localPosition, fgo.transform.GetChild(i).transform.localRotation, fgo.transform.GetChild(i).transform.localScale);
                    tf.Instance.subFoodInstances.Add(childInstance);
                }
                else if (fgo.transform.GetChild(i).GetComponent<PippingMesh>() != null)
                {
                    EumsikGakChae childInstance = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(fgo.transform.GetChild(i).GetComponent<PippingMesh>().pippingPrint);
                    childInstance.frontMaterial = fgo.transform.GetChild(i).GetComponent<MeshRenderer>().material;
                    // MeshFilter.mesh hands back that child's own mesh instance, while the
                    // DecoItem branch below keeps the shared asset mesh.
                    childInstance.DisplayMesh = fgo.transform.GetChild(i).GetComponent<MeshFilter>().mesh;
                    childInstance.subFoodMatrix = Matrix4x4.TRS(fgo.transform.GetChild(i).transform.localPosition, fgo.transform.GetChild(i).transform.localRotation, fgo.transform.GetChild(i).transform.localScale);
                    tf.Instance.subFoodInstances.Add(childInstance);
                }
                else if (fgo.transform.GetChild(i).GetComponent<DecoItem>() != null)
                {
                    EumsikGakChae childInstance = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(Singleton<BottomDecoSunbanJojulja>.Instance.bottonDecoBluePrint);
                    childInstance.DisplayMesh = fgo.transform.GetChild(i).GetComponent<MeshFilter>().sharedMesh;
                    childInstance.subFoodMatrix = Matrix4x4.TRS(fgo.transform.GetChild(i).transform.localPosition, fgo.transform.GetChild(i).transform.localRotation, fgo.transform.GetChild(i).transform.localScale);
                    tf.Instance.subFoodInstances.Add(childInstance);
                }
                else if (fgo.transform.GetChild(i).GetComponent<CreamMesh>() != null)
                {
                    EumsikGakChae childInstance = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(fgo.transform.GetChild(i).GetComponent<CreamMesh>().creamPrint);
                    childInstance.DisplayMesh = fgo.transform.GetChild(i).GetComponent<MeshFilter>().mesh;
                    childInstance.frontMaterial = fgo.transform.GetChild(i).transform.GetComponent<MeshRenderer>().material;
                    // Cream and powder parts store unit scale rather than the child's scale.
                    // Package parts use a fixed (1.2, 1.15, 1.2) and are marked isCreamed.
                    childInstance.subFoodMatrix = Matrix4x4.TRS(fgo.transform.GetChild(i).transform.localPosition, fgo.transform.GetChild(i).transform.localRotation, Vector3.one);
                    tf.Instance.subFoodInstances.Add(childInstance);
                }
                else if (fgo.transform.GetChild(i).GetComponent<PowderMesh>() != null)
                {
                    EumsikGakChae childInstance = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(fgo.transform.GetChild(i).GetComponent<PowderMesh>().creamPrint);
                    childInstance.DisplayMesh = fgo.transform.GetChild(i).GetComponent<MeshFilter>().mesh;
                    childInstance.frontMaterial = fgo.transform.GetChild(i).transform.GetComponent<MeshRenderer>().material;
                    childInstance.subFoodMatrix = Matrix4x4.TRS(fgo.transform.GetChild(i).transform.localPosition, fgo.transform.GetChild(i).transform.localRotation, Vector3.one);
                    tf.Instance.subFoodInstances.Add(childInstance);
                }
                else if (fgo.transform.GetChild(i).GetComponent<PackageMesh>() != null)
                {
                    EumsikGakChae childInstance = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(fgo.transform.GetChild(i).GetComponent<PackageMesh>().packagePrint);
                    childInstance.DisplayMesh = fgo.transform.GetChild(i).GetComponent<MeshFilter>().mesh;
                    childInstance.frontMaterial = fgo.transform.GetChild(i).GetComponent<MeshRenderer>().material;
                    childInstance.subFoodMatrix = Matrix4x4.TRS(fgo.transform.GetChild(i).transform.localPosition, fgo.transform.GetChild(i).transform.localRotation, new Vector3(1.2f, 1.15f, 1.2f));
                    childInstance.isCreamed = true;
                    tf.Instance.subFoodInstances.Add(childInstance);
                }
            }
        }


        if (TrayFoods == null)
        {
            TrayFoods = new List<SunbanEumsik>();
        }

        TrayFoods.Add(tf);
        return tf;
    }

    /// <summary>
    /// Builds the tray copy of the fixed tul item at trs's position with no rotation and scale 0.7.
    /// It then lays out four prints under the item's first child, driven by EumsikJojulja's tulIdx,
    /// tulFilled and tulMat; each needs at least four entries.
    /// </summary>
    protected SunbanEumsik AddTrayTulFood(Transform trs
   )
    {
        // just add it, it has its own position calculated somewhere else.
        SunbanEumsik tf = Instantiate(Singleton<SunbanJojulja>.Instance.TrayTulFoodPrefab, trs.position,
           Quaternion.identity).GetComponent<SunbanEumsik>();
        EumsikGakChae tulChild = new EumsikGakChae(Singleton<EumsikJojulja>.Instance.tulPrint, 0, true);

        tf.Init(tulChild, this, 0.7f, false);
        tf.transform.parent = transform;

        tf.initPos = Vector3.zero;
        tf.transform.localRotation = Quaternion.Euler(0, 0, 0);

        tf.isTulFood = true;

        // The index list is filled from tulIdx only when it is missing, so an existing list is
        // kept. Each index selects which tultray prefab is used for that slot.
        if (tulChild.chocolateIdxLst == null)
        {
            tulChild.chocolateIdxLst = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                tulChild.chocolateIdxLst.Add(Singleton<EumsikJojulja>.Instance.tulIdx[i]);
            }
        }


        GameObject tulPrint = null;
        for (int i = 0; i < 4; i++)
        {
            tulPrint = Instantiate(Singleton<EumsikJojulja>.Instance.tultray[tulChild.chocolateIdxLst[i]], tf.transform.position, tf.transform.rotation, tf.transform.GetChild(0));

            //Tul 출력물 레이어 전부 바꾸기.
            MathHelperDonut.ChangeLayersRecursively(tulPrint.transform, "tray");
            tulPrint.transform.localScale = Vector3.one * 1.3f;
            // An unfilled slot still gets its print, but the print's first child is hidden.
            if (!Singleton<EumsikJojulja>.Instance.tulFilled[i])
            {
                tulPrint.transform.GetChild(0).gameObject.SetActive(false);
            }

            //Tul 출력물 색깔 초기화..
            tulPrint.transform.GetChild(0).GetChild(1).gameObject.GetComponent<SkinnedMeshRenderer>().material = Singleton<EumsikJojulja>.Instance.tulMat[i];

            // Slots 0 to 3 go to the four corners in the order (-x,-z), (+x,-z), (-x,+z), (+x,+z).
            // The scale that follows replaces the earlier uniform 1.3.
            switch (i)
            {
                case 0:
                    tulPrint.transform.localPosition = new Vector3(-0.00333f, 0.0006f, -0.00335f);
                    break;
                case 1:
                    tulPrint.transform.localPosition = new Vector3(0.00333f, 0.0006f, -0.00335f);
                    break;
                case 2:
                    tulPrint.transform.localPosition = new Vector3(-0.00333f, 0.0006f, 0.0035f);
                    break;
                case 3:
                    tulPrint.transform.localPosition = new Vector3(0.00333f, 0.0006f, 0.0035f);
                    break;
            }
            tulPrint.transform.localScale = new Vector3(1.3f, 0.6f, 1.3f);
        }


        // After this call, both EumsikJojulja lists are empty, whatever they held before.
        Singleton<EumsikJojulja>.Instance.tableFood.Clear();
        Singleton<EumsikJojulja>.Instance.activeFood.Clear();

        if (TrayFoods == null)
        {
            TrayFoods = new List<SunbanEumsik>();
        }

        TrayFoods.Add(tf);
        Debug.Log(tf.isTulFood);
        return tf;
    }

    /// <summary>
    /// Always creates a new liquid at this holder's pose, even if one is already present. Its
    /// instance uses the TrayLiquid mesh, the given colour, and the default mixture texture in both
    /// texture slots.
    /// </summary>
    public TrayLiquidFood AddTrayLiquid(Color color, float extraRotation = 0)
    {
        Debug.Log("ddddddd");
        GameObject waterObject = Instantiate(Singleton<SunbanJojulja>.Instance.TrayLiquidFoodPrefab, transform.position, transform.rotation);
        TrayLiquidFood liquid = waterObject.GetComponent<TrayLiquidFood>();

        Mesh waterMesh = Singleton<SunbanJojulja>.Instance.TrayLiquid.GetComponent<MeshFilter>().sharedMesh;
        LiquidFoodInstance instance = Singleton<EumsikJojulja>.Instance.CreateLiquidInstance(waterMesh);
        instance.SetColor(color);
        instance.frontMaterial.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.defaultMixtureTex);
        instance.frontMaterial.SetTexture("_SecTex", Singleton<EumsikJojulja>.Instance.defaultMixtureTex);



        liquid.Init(instance, this, 1f, false);
        liquid.transform.parent = transform;

        if (TrayLiquidFoods == null)
        {
            TrayLiquidFoods = new List<TrayLiquidFood>();
        }

        TrayLiquidFoods.Add(liquid);
        return liquid;
    }

    /// <summary>
    /// Keeps at most one liquid. The first call wraps lqdInst in a new object with the mixture mesh
    /// or the plain mesh. Later calls only blend colour into the existing liquid and return it,
    /// leaving lqdInst unattached.
    /// </summary>
    public TrayLiquidFood AddTrayLiquid(LiquidFoodInstance lqdInst, float extraRotation = 0)
    {
        Debug.Log("bbbbbbb");
        // right now, there should be only one asset at bowls..
        if (TrayLiquidFoods == null || TrayLiquidFoods.Count == 0)
        {
            GameObject waterObject = Instantiate(Singleton<SunbanJojulja>.Instance.TrayLiquidFoodPrefab, transform.position, transform.rotation);

            TrayLiquidFood liquid = waterObject.GetComponent<TrayLiquidFood>();
            Mesh waterMesh;
            if (lqdInst.isMixed)
            {
                waterMesh = Singleton<SunbanJojulja>.Instance.TrayMixtureMesh.GetComponent<MeshFilter>().sharedMesh;
            }
            else
            {
                waterMesh = Singleton<SunbanJojulja>.Instance.TrayLiquid.GetComponent<MeshFilter>().sharedMesh;
            }
            lqdInst.DisplayMesh = waterMesh;

            liquid.Init(lqdInst, this, 1f, false);
            liquid.transform.parent = transform;

            if (TrayLiquidFoods == null)
            {
                TrayLiquidFoods = new List<TrayLiquidFood>();
            }

            TrayLiquidFoods.Add(liquid);
            return liquid;


        }
        //add color
        Color addedColor = (lqdInst.GetColor() + TrayLiquidFoods[0].Instance.GetColor()) / 2;
        TrayLiquidFoods[0].Instance.SetColor(addedColor);
        return TrayLiquidFoods[0];
    }

    /// <summary>
    /// Waits 0.1 s after the press. If OnTouch has not cleared foodTouch by then and the same touch
    /// is now in Hold state over the collider, every food and liquid starts a full drag with it. On
    /// success, longPressing stays true until OnTouch sees the release.
    /// </summary>
    private IEnumerator LongPress()
    {
        longPressing = true;
        yield return new WaitForSeconds(0.1f);

        if (foodTouch != null)
        {
            List<MTouch> foodTouches = new List<MTouch>();
            foodTouches.Add(foodTouch);
            // The filter returns null when the touch is not held over the collider, which also
            // clears foodTouch. OnTouch then never calls StopLongPress, so longPressing is reset
            // here instead.
            foodTouch = TouchSystem.FilterTouch(foodTouches, MTouchState.Hold, TouchFilter2, true);

            if (foodTouch != null)
            {
                foreach (SunbanEumsik tf in TrayFoods)
                {
                    tf.StartFullDrag(foodTouch);
                }

                foreach (TrayLiquidFood tlf in TrayLiquidFoods)
                {
                    tlf.StartFullDrag(foodTouch);
                }
            }
            else
            {
                longPressing = false;
            }
        }
        else
        {
            longPressing = false;
        }

        yield return null;
    }
}
