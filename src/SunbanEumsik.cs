/*
 * Represents one food item on a tray spot, draws it through its food instance, and lets the player
 * drag it off the tray. Start, which Init also runs early, caches components and registers OnTouch
 * with the touch system once the frame ends. Tray code hands a touch over through StartFullDrag or
 * StartVerticalDrag. While a touch is held, Update pulls the item toward the finger; once the
 * touch ray leaves the tray collider, it asks its spot to spawn the matching food and destroys
 * this tray copy. On release the item is added to the closest available plate; with no touch it
 * eases back to rest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SunbanEumsik : MonoBehaviour
{
    /// <summary>
    /// Guards Start, so Init can run it early and Unity's own later Start call does nothing.
    /// </summary>
    bool started = false;

    MeshFilter mf;
    Transform trans;

    NangjangDragable drag;
    BoxCollider boxCol;

    //Foods
    [HideInInspector] public EumsikGakChae Instance;
    [HideInInspector] public SunbanJijum Spot;

    //Touch
    MTouch touch;

    float scale;

    bool absorbing = false;

    /// <summary>
    /// In FULL, Update moves the item and checks whether it has left the tray; in LIMITED the item
    /// stays where it is while held.
    /// </summary>
    [HideInInspector] public DragState dragState;
    [HideInInspector] public enum DragState { LIMITED, FULL };

    float firstTouchTime;
    Vector2 firstTouchPos;

    Vector2 firstTouchPosOffset;

    float currentLerpTime = 0f;
    Vector3 absorbStartPosition;

    float fgoScaling;

    float depthToCam;

    public bool isJubangFood = false;
    public bool enableDrag;
    /// <summary>
    /// Local rest position; with no touch, Update eases the item toward this point raised by 0.01.
    /// </summary>
    public Vector3 initPos = new Vector3();
    public bool isTulFood = false;
    public bool isCanFood = false;
    public bool isPackFood = false;
    /// <summary>
    /// Extra multiplier in Render's scale; Start sets it to 1.
    /// </summary>
    public float localScale;
    public bool isDonutFood = false;
    public bool isChocolateFood = false;


    void Start()
    {
        if(started) return;

        enableDrag = true;

        started = true;

        mf = GetComponent<MeshFilter>();

        boxCol = GetComponent<BoxCollider>();

        drag = GetComponent<NangjangDragable>();

        trans = transform;

        scale = 1f;

        localScale = 1f;

        // Touch registration is deferred to StartCO, which waits for the end of the frame.
        StartCoroutine(StartCO());

        depthToCam = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
    }

    public void Init(EumsikGakChae EumsikGakChae, SunbanJijum SunbanJijum, float fgoScale = 1f, bool isJubangTableFood = false)
    {
        Start();

        Instance = EumsikGakChae;
        Spot = SunbanJijum;

        // The collider takes the mesh bounds, so touch raycasts cover the visible food.
        boxCol.size = EumsikGakChae.DisplayMesh.bounds.size;

        fgoScaling = fgoScale;

        isJubangFood = isJubangTableFood;

        // Items flagged isJubangTableFood never drag, because Update returns at once.
        if(isJubangFood) enableDrag = false;
    }

    public void Render(ref int renderQueue, ref int topRenderQueue)
    {
        if(trans == null) return;

        // Final scale is the manager scale for this kind of food times the blueprint trayScale
        // times localScale; for example, 0.8 × 1.5 × 1 gives a uniform 1.2.
        float scaleValue = isJubangFood ? Singleton<EumsikJojulja>.Instance.JubangTableFoodScale : Singleton<EumsikJojulja>.Instance.TrayFoodScale;
        Matrix4x4 matrix = Matrix4x4.TRS(trans.position, trans.rotation, Vector3.one * scaleValue * Instance.OriginBlueprint.trayScale * localScale);

        // While held, the item takes its queue from the manager's TopRenderQueue counter rather
        // than from the caller's renderQueue.
        if(touch != null)
        {
            Instance.RootRender(ref matrix, this.gameObject.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
        }
        else
        {
            Instance.RootRender(ref matrix, this.gameObject.layer, ref renderQueue, true);
        }
    }

    public void OnTouch(List<MTouch> touches)
    {
        // Reacts only when the owned touch reaches Release; dropping the touch afterwards stops
        // Update from following it.
        if(touch != null && touch.State == MTouchState.Release)
        {
            if(touch.State == MTouchState.Release) OnTouchRelease();
            touch = null;
        }
    }

    void OnTouchRelease()
    {
        var dragDestination = this.transform.position;

        // Placement uses the item's current world position, which is where Update's lerp left it,
        // not the raw touch point.
        var destinationPlate = Singleton<SunbanJojulja>.Instance.FindClosestAvailablePlateForFood(Instance, dragDestination);
        destinationPlate.AddFood(this);
    }
    
    void Update()
    {
        if(!enableDrag) return;

        if(touch != null)
        {
            Vector3 currentPos = trans.transform.position;
            // The projection depth is 1.0 in the Sikdang scene and 0.33 elsewhere; liftOffset then
            // raises the target.
            float depthValue = ((Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang) ? 1.0f : 0.33f);
            Vector3 destination = touch.ScreenPositionAtDepthOnCameraPlane(depthValue, Singleton<SunbanCamera>.Instance.getCam());
            destination.y += Singleton<EumsikJojulja>.Instance.liftOffset;

            if(dragState == DragState.FULL)
            {
                // A factor of 10·deltaTime closes a fraction of the remaining distance each frame,
                // about 1/6 at 60 fps.
                trans.position = Vector3.Lerp(currentPos, destination, 10f * Time.deltaTime);
                
                // Each flag whose matching GiguJojulja allowance is off adds one; any nonzero
                // count pins the item.
                int numberOfUnsatisfiedRequirement = 0;

                if(Instance.OriginBlueprint.isCan && !Singleton<GiguJojulja>.Instance.AllowCan) numberOfUnsatisfiedRequirement++;
                if(Instance.OriginBlueprint.isCandyTul && !Singleton<GiguJojulja>.Instance.AllowChocoTul) numberOfUnsatisfiedRequirement++;
                if(Instance.OriginBlueprint.isCanFood && !Singleton<GiguJojulja>.Instance.AllowCanFood) numberOfUnsatisfiedRequirement++;
                if(Instance.isChocolateFood && !Singleton<GiguJojulja>.Instance.AllowChocoFood) numberOfUnsatisfiedRequirement++;
                if (Instance.isDecoFood && !Singleton<GiguJojulja>.Instance.AllowDecoFood) numberOfUnsatisfiedRequirement++;

                if (numberOfUnsatisfiedRequirement > 0)
                {
                    Vector3 pos = trans.transform.localPosition;
                    
                    // Clamps local x to at most 0.01 and returns before the tray raycast, so a
                    // disallowed food never reaches the spawn code below.
                    if(trans.localPosition.x > 0.01f)
                    {
                        pos.x = 0.01f;
                        trans.localPosition = pos;
                    }

                    return;
                }

                RaycastHit hit;
                // A miss means the finger has left the tray; items flagged isJubangFood are
                // excluded.
                if(!Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f) && !isJubangFood)
                {
                    Spot.DetachFood(this);

                    if(!isTulFood)
                    {
                        // Pack and can foods spawn only when their GiguJojulja allowance is on;
                        // otherwise nothing spawns, yet this copy is still destroyed below.
                        if(Instance.OriginBlueprint.isPack)
                        {
                            if(Singleton<GiguJojulja>.Instance.AllowPack)
                                Spot.SpawnPackFood(this, touch);
                        }
                        else if(Instance.OriginBlueprint.isCan)
                        {
                            if(Singleton<GiguJojulja>.Instance.AllowCan)
                                Spot.SpawnCanFood(this, touch);
                        }
                        else
                        {
                            Spot.SpawnFood(this, touch);
                        }
                    }
                    else
                    {
                        Debug.Log("spawnTul!");
                        // Tul foods also pass their first child object.
                        Spot.SpawnTulFood(this, touch, trans.GetChild(0).gameObject);
                    }

                    // Clearing the touch before Destroy keeps OnTouch from also placing this item
                    // on a plate before the object is removed.
                    touch = null;

                    Destroy(gameObject);
                }
            }
        }
        else
        {
            Vector3 currentPosition = trans.transform.localPosition;
            // The rest target sits 0.01 above initPos; while absorbing is set, this return motion
            // is skipped.
            Vector3 dest = initPos + new Vector3(0f, 0.01f, 0f);

            if(!absorbing)
            {
                trans.transform.localPosition = Vector3.Lerp(currentPosition, dest, 10f * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Shared by both drag starts: it takes the touch, marks it Used and tags it with this item
    /// through UserData.
    /// </summary>
    private void SetUpDraging(MTouch touch)
    {
        this.touch = touch;

        // Projects the touch at a depth of the tray shelf's z minus 2; the offset is the
        // difference from a projection at depth 0.
        firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
        firstTouchPosOffset = (Vector2)touch.ScreenPositionAtDepthOnPlane(0f) - firstTouchPos;

        touch.Used = true;
        touch.UserData = this;

        int renderQueue = EumsikJojulja.RenderBase + 90;
    }
    internal void StartFullDrag(MTouch touch)
    {
        SetUpDraging(touch);

        // Takes the touch from the tray scroll before switching to FULL.
        Singleton<SunbanJojulja>.Instance.LoseScrollTouch();
        dragState = DragState.FULL;
    }
    internal void StartVerticalDrag(MTouch touch)
    {
        SetUpDraging(touch);

        firstTouchTime = Time.time;
        dragState = DragState.LIMITED;
    }

    internal void SwitchPlate(SunbanJijum SunbanJijum)
    {
        this.Spot = SunbanJijum;
    }

    IEnumerator StartCO()
    {
        yield return new WaitForEndOfFrame();

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);

        yield return null;
    }

    void OnDestroy()
    {
        // The TouchSystem singleton may already be gone when this object is destroyed; in that
        // case removal is skipped.
        if (Singleton<TouchSystem>.Instance != null)
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
    }
}
