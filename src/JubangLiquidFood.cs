/*
 * Represents a liquid food sitting on a plate spot. Start caches its components and registers a
 * TRAY_ITEMS touch handler one frame later; Init calls it directly and the started flag stops it
 * running twice. Render draws the liquid instance with a scale taken from the parent
 * JubangPlateDrag. Update follows a held touch only in FULL drag state, and StartFullDrag hands
 * the liquid to EumsikJojulja before destroying this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JubangLiquidFood : MonoBehaviour
{
    public enum DragState
    {
        LIMITED,
        FULL
    }

    bool started;

    MeshFilter mf;
    Transform trans;
    NangjangDragable drag;
    BoxCollider boxCol;

    [HideInInspector]
    public LiquidFoodInstance Instance;
    [HideInInspector]
    public JubangPlateSpot Spot;
    MTouch touch;
    float scale;

    public float attachScaleAdd = 1f;

    [HideInInspector]
    public SunbanEumsik.DragState dragState;
    bool absorbing;
    float firstTouchTime;
    Vector2 firstTouchPos;
    Vector2 firstTouchPosOffset;
    float currentLerpTime;
    Vector3 absorbStartPosition;

    float depthToCam;

    float fgoScaling;

    public bool isJubangFood = false;

    public bool enableDrag;

    // Start is called before the first frame update
    void Start()
    {
        // Init calls Start directly, and Unity calls it again later; this guard makes the second
        // call a no-op.
        if (started)
            return;

        this.enableDrag = true;
        this.started = true;
        this.mf = this.GetComponent<MeshFilter>();
        this.boxCol = this.GetComponent<BoxCollider>();
        this.drag = this.GetComponent<NangjangDragable>();
        this.trans = this.transform;
        this.scale = 1;

        StartCoroutine(StartCO());

        depthToCam = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
    }

    public void Init(LiquidFoodInstance liquidFoodInstance, JubangPlateSpot spot, float fgoScale = 1f, bool isJubangTableFood = false)
    {
        Start();

        this.Instance = liquidFoodInstance;
        this.Spot = spot;
        this.fgoScaling = fgoScale;

        boxCol.size = new Vector3(0.17f, 0.03f, 0.17f);

        isJubangFood = isJubangTableFood;
        // Table food can be moved only through StartFullDrag, because Update returns while
        // enableDrag is false.
        if (isJubangFood)
        {
            this.enableDrag = false;
        }
    }

    public void Render(ref int renderQueue, ref int topRenderQueue)
    {
        if (this.trans == null)
            return;

        // Plates use scale factor 10 and cups use 6; for example, a cup with attachScale 0.1 draws
        // at 0.6.
        float jubangScale = 10;
        bool isCup = this.transform.parent.GetComponent<JubangPlateDrag>().isCup;
        if (isCup)
        {
            jubangScale = 6;
        }

        float attachScale = (this.transform.parent.GetComponent<JubangPlateDrag>().isAnimIng)
            ? MathHelperDonut.Remap(this.transform.parent.GetComponent<JubangPlateDrag>().transform.localScale.x,
                0, 1, 0.4f, 1.1f) : this.transform.parent.GetComponent<JubangPlateDrag>().attachScale * jubangScale;


        // In the Sikdang scene a fixed scale of 9 overrides all other values.
        if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
        {
            attachScale = 9f;
        }

        // The scale is uniform, and position and rotation come from this transform.
        Matrix4x4 matrix = Matrix4x4.TRS(trans.position, trans.rotation, Vector3.one * attachScale);

        if (this.touch != null)
        {
            Instance.RootRender(ref matrix, this.gameObject.layer, ref topRenderQueue);
        }
        else
        {
            Instance.RootRender(ref matrix, this.gameObject.layer, ref topRenderQueue);
        }
    }

    public void OnTouch(List<MTouch> touches)
    {
        // Only a release is handled, which frees the held touch.
        if (this.touch != null)
        {
            if (this.touch.State == MTouchState.Release)
            {
                this.touch = null;
                return;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (this.enableDrag == false)
            return;

        if (this.touch != null)
        {
            Vector3 beforePos = this.transform.position;

            // The touch point is taken at depth 1.0 in Sikdang and 0.33 elsewhere, then raised by
            // liftOffset.
            float depth = (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang) ? 1.0f : 0.33f;
            Vector3 currentTouchScreenPos = this.touch.ScreenPositionAtDepthOnCameraPlane(depth, Singleton<SunbanCamera>.Instance.getCam());
            currentTouchScreenPos.y += Singleton<EumsikJojulja>.Instance.liftOffset;

            // In limited mode, we dont drag anywhere
            if (this.dragState == SunbanEumsik.DragState.LIMITED)
            {
            }

            // In LIMITED mode (set by StartVerticalDrag) the item does not move.
            if (this.dragState != SunbanEumsik.DragState.FULL)
            {
                return;
            }

            Vector3 offset = trans.TransformDirection(this.Instance.rootAABBCenter);
            // A factor of deltaTime*10 is about 0.17 at 60 fps, so the item closes roughly a sixth
            // of the gap to the touch each frame.
            trans.position = Vector3.Lerp(beforePos, currentTouchScreenPos, Time.deltaTime * 10f);
        }
    }
    void SetUpDraging(MTouch touch)
    {
        this.touch = touch;
        // The first position is measured on a plane 2 units in front of TrayShelf's z.
        firstTouchPos =
            (Vector2)touch.ScreenPositionAtDepthOnPlane(
                Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);

        firstTouchPosOffset = (Vector2)touch.ScreenPositionAtDepthOnPlane(0) - firstTouchPos;
        touch.Used = true;

        // UserData links the touch to this item.
        touch.UserData = this;

        int renderBase = EumsikJojulja.RenderBase + 90;
    }
    internal void StartFullDrag(MTouch touch)
    {

        // The same instance, pose and touch go to a new liquid object, this item leaves its spot's
        // list, and then it is destroyed.
        Singleton<EumsikJojulja>.Instance.CreateLiquidInSikdang(this.trans.parent, this.Instance, touch, this.trans.position,
            this.trans.rotation, false);
        this.Spot.JpLiquidFoods.Remove(this);

        GameObject.Destroy(this.gameObject);
    }

    internal void StartVerticalDrag(MTouch touch)
    {
        SetUpDraging(touch);

        firstTouchTime = Time.time;
        this.dragState = SunbanEumsik.DragState.LIMITED;
    }

    internal void SwitchPlate(JubangPlateSpot spot)
    {
        this.Spot = spot;
    }

    IEnumerator StartCO()
    {
        yield return new WaitForEndOfFrame();
        // Registration waits until the end of the first frame.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        yield return null;
    }
}
