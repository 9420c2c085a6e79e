/*
 * Lets the player nudge a frying pan by touch and cooks the food lying in it. Start subscribes to
 * EumsikJojulja's spawn events, so every spawned food gets a component of ComponentToAttach's type
 * and a spawn position pushed away from overlapping food and kept inside the pan circle. Start
 * also registers OnTouch with the TouchSystem. OnTouch claims one unused touch that misses the
 * tray button and drops it on release. Update turns that touch's offset from the pan into a small
 * pivot displacement that springs back, then cooks every food item at pan height.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class FryingPanController : Singleton<FryingPanController>
{
    /// <summary>
    /// Cached singleton set in Start; the spawn events, the cooking loop and placement all read its
    /// activeFood and tableLiquidFood lists.
    /// </summary>
    EumsikJojulja EumsikJojulja;

    public Transform PanTransform;

    /// <summary>
    /// World-space radius of the pan's circle, used by SnapPositionToPan to keep food inside.
    /// </summary>
    public float PanRadius;
    /// <summary>
    /// Seconds of cooking: each frame passes Time.deltaTime / CookingDuration, so at 10 s and 60
    /// fps the step is about 0.00167, adding up to 1 after ten seconds.
    /// </summary>
    public float CookingDuration = 10f;

    /// <summary>
    /// Only the runtime type of this component is used: a fresh component of that type is added to
    /// each spawned food.
    /// </summary>
    public GiguBupoom ComponentToAttach;

    float startTime;

    [SerializeField] public Transform CollisionRotationPivot;
    /// <summary>
    /// Set every Update from the touch's offset and zero when no touch is held, so readers see the
    /// current frame's reaction.
    /// </summary>
    [HideInInspector] public Vector3 CollisionReactionMovement;

    public GiguHyogwa CookingEffect;

    /// <summary>
    /// Rest position of CollisionRotationPivot; targetPosition falls back to it once the pivot gets
    /// close.
    /// </summary>
    Vector3 originalCollisionPos;
    Vector3 targetPosition;

    Quaternion originalCollisionRot;
    Quaternion targetRotation;


    /// <summary>
    /// The single touch the pan follows; null when none is claimed.
    /// </summary>
    protected MTouch touch;
    protected Vector3 prevPos;
    protected bool limitParticles = false;

    float panArea;

    Vector3 reactV;

    protected void Start()
    {
        startTime = Time.time;
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;



        EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;
        EumsikJojulja.OnComputeFoodSpawnPosition += ComputeFoodSpawnPosition;
        EumsikJojulja.OnLiquidObjectSpawned += OnLiquidObjectSpawned;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);

        // Captured before any touch can move the target, so the pivot always has a rest pose to
        // return to.
        originalCollisionPos = CollisionRotationPivot.position;
        targetPosition = originalCollisionPos;
        originalCollisionRot = CollisionRotationPivot.rotation;
        targetRotation = originalCollisionRot;

        panArea = Mathf.PI * Mathf.Pow(PanRadius, 2);//Area of the pan

        // A value of -1 means no automatic import; otherwise tray food is spawned now and placed
        // by the coroutine after the frame ends.
        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood((Singleton<GiguLoader>.Instance.autoFoodImport));
            StartCoroutine(SpawnFoodCo());
        }
    }

    /// <summary>
    /// While a touch is claimed, returns until that touch reports Release, then clears it so a
    /// later call can claim a new one. When none is claimed, it takes touches that are fresh,
    /// unused and whose GUI-camera ray misses the tray button within 1000 units. The loop does not
    /// stop at the first match, so each match is marked Used and the last one is kept.
    /// </summary>
    void OnTouch(List<MTouch> touches)
    {
        if (touch != null)
        {
            if (touch.State != MTouchState.Release)
                return;
            touch = null;
        }
        else
        {
            foreach (MTouch i in touches)
            {
                RaycastHit hit;
                Collider trayButton = Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().col;
                bool rayNotHitTray = trayButton.Raycast(i.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f) == false;
                if (i.Used == false && i.State == MTouchState.Press && rayNotHitTray)
                {
                    Vector3 v = i.ScreenPositionAtDepthOnPlane(0);
                    touch = i;
                    touch.Used = true;
                    prevPos = touch.ScreenPositionAtDepthOnPlane(0);
                }
            }
        }
    }

    /// <summary>
    /// The singleton checks guard teardown order. The frying sound is silenced and the oil-bubble
    /// particle is moved to the origin.
    /// </summary>
    public void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }

        if (EumsikJojulja != null)
        {
            EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
            EumsikJojulja.OnComputeFoodSpawnPosition -= ComputeFoodSpawnPosition;
            EumsikJojulja.OnLiquidObjectSpawned -= OnLiquidObjectSpawned;
        }

        fryingLoop.Source.volume = 0f;
        Singleton<ParticleHub>.Instance.huraiOilbubble.trans.position = Vector3.zero;
    }

    /// <summary>
    /// Sets the pivot target to rest plus the given offset. Update eases toward it and resets the
    /// target to rest within 0.01, so one call gives a brief bump.
    /// </summary>
    public void ReactToMovement(Vector3 speed)
    {
        targetPosition = speed;
        targetPosition = originalCollisionPos + targetPosition;
    }

    void OnFoodGameObjectSpawned(EumsikMulchae fgo)
    {
        fgo.gameObject.AddComponent(ComponentToAttach.GetType());
    }

    void OnLiquidObjectSpawned(LiquidFoodGameObject fgo)
    {
    }

    public void Update()
    {
        // Slerp factor is deltaTime × 15, about 0.25 of the remaining gap per frame at 60 fps.
        CollisionRotationPivot.position =
         Vector3.Slerp(CollisionRotationPivot.position, targetPosition, Time.deltaTime * 15);
        if (Vector3.Distance(CollisionRotationPivot.position, targetPosition) < 0.01)
        {
            targetPosition = originalCollisionPos;
        }

        if (this.touch != null)
        {
            // Projects the touch onto the horizontal plane at pan height and flattens the offset
            // to y = 0.
            Vector3 touchDiff = touch.ScreenPositionAtCPosOnPlaneY(PanTransform.position);

            Vector3 reactV = (touchDiff - PanTransform.position).NewY(0);
            float dr = reactV.magnitude;
            // Remap's ranges of 0–0.15 in and 0–0.01 out shrink the finger's offset into a small
            // pivot displacement.
            reactV.x = MathHelperDonut.Remap(reactV.x, 0, 0.15f, 0, 0.01f);
            reactV.z = MathHelperDonut.Remap(reactV.z, 0, 0.15f, 0, 0.01f);
            ReactToMovement(reactV);

            CollisionReactionMovement = reactV;

            // On Hold the exposed movement is moved toward zero by up to Time.fixedDeltaTime × 20
            // per call, which is 0.4 at a 0.02 s fixed step.
            if (touch.State == MTouchState.Hold)
            {
                CollisionReactionMovement =
                    Vector3.MoveTowards(CollisionReactionMovement, Vector3.zero, Time.fixedDeltaTime * 20);
            }
        }
        else
        {
            CollisionReactionMovement = Vector2.zero;
        }


        ApplyCookiingEffect();
    }



    /// <summary>
    /// Starts from the food's position plus its GetCenter offset and builds its scaled root box
    /// there. For each other active food whose box intersects it, a point is pushed away along the
    /// centre-to-centre direction by half the sum of both boxes' larger x/y sizes, and the points
    /// are averaged. The result is snapped into the pan, the offset is removed and z is set to 0.
    /// Example: two boxes 1 unit wide, new centre 0.2 to the right, so the candidate moves 1.0 to
    /// the right.
    /// </summary>
    Vector3 ComputeFoodSpawnPosition(EumsikMulchae fgo)
    {
        var currentFoodZ = fgo.trans.position.z;
        Vector2 d = (Vector2)fgo.GetCenter(); //offset of root
        Vector2 p = Maegae2.New(fgo.trans.position) + d;
        Vector3 posCorrection = (Vector3)p;


        // One pass only; with no overlaps it breaks at once and posCorrection stays the starting
        // point.
        for (int i = 0; i < 1; i++)//only one round of random spawning place currently
        {
            Bounds newBound = new Bounds(fgo.trans.TransformPoint(fgo.Instance.rootAABBCenter) - fgo.trans.position + posCorrection,
                                      Maegae3.UnitaryMul(fgo.Instance.rootAABBSize, fgo.Scale));
            Vector3 acc = Vector3.zero;
            int collisions = 0;

            for (int c = 0; c < EumsikJojulja.activeFood.Count; c++)
            {
                EumsikGakChae go = EumsikJojulja.activeFood[c];
                if (go.Object == null || go.Object == fgo)
                {
                    continue;
                }
                Bounds currentBounds = new Bounds(go.Object.trans.TransformPoint(go.rootAABBCenter),
                                                  Maegae3.UnitaryMul(go.rootAABBSize, fgo.Scale));
                if (newBound.Intersects(currentBounds))
                {
                    acc += posCorrection + (newBound.center - currentBounds.center).normalized *
                        (float)((Mathf.Max(currentBounds.size.x, currentBounds.size.y) +
                                 Mathf.Max(newBound.size.x, newBound.size.y)) * 0.5);
                    ++collisions;
                }
            }

            if (collisions != 0)
            {
                posCorrection = acc / collisions;
            }
            else
            {
                break;
            }
        }

        // The larger x/y root extent times the x scale, passed on as the food's size for snapping.
        float diameter = Mathf.Max(fgo.Instance.rootAABBSize.x, fgo.Instance.rootAABBSize.y) * fgo.Scale.x;
        //snap to pan
        Vector3 finalPos = Maegae3.New(SnapPositionToPan(Maegae2.New(posCorrection), diameter) - d, 0);
        return finalPos;
    }



    /// <summary>
    /// The caller passes the food's diameter as radius and it is halved here. Example: PanRadius 1
    /// and size 0.4 give maxDist 0.8, so a point 1.0 from the centre is pulled 0.2 inward along the
    /// line to the centre. Points already within maxDist are returned unchanged.
    /// </summary>
    Vector2 SnapPositionToPan(Vector2 p, float radius)
    {
        Vector2 d = p - Maegae2.New(PanTransform.position);
        float distToCenter = d.magnitude;
        float maxDist = PanRadius - (radius * 0.5f);
        if (distToCenter > maxDist)
        {
            Vector2 newPos = (d / distToCenter) * (distToCenter - maxDist);
            p = p - newPos;
        }

        return p;
    }
    /// <summary>
    /// Food whose height is below the pan's y plus 0.1 counts as in the pan and receives this
    /// frame's cooking step with CookingEffect, for solid and liquid food alike.
    /// </summary>
    protected void ApplyCookiingEffect()
    {
        float cookingStep = Time.deltaTime / CookingDuration;

        foreach (EumsikGakChae fgo in EumsikJojulja.activeFood)
        {
            if (fgo.Object == null)
            {
                continue;
            }

            if (fgo.Object.transform.position.y < PanTransform.position.y + 0.1f)
            {
                fgo.RootApplyToolEffect(cookingStep, CookingEffect);
            }

        }
        foreach (LiquidFoodInstance fgo in EumsikJojulja.tableLiquidFood)
        {
            if (fgo.Object == null)
            {
                continue;
            }

            if (fgo.Object.transform.position.y < PanTransform.position.y + 0.1f)
            {
                fgo.RootApplyToolEffect(cookingStep, CookingEffect);
            }
        }
    }


    public bool liquidFilling = false;

    /// <summary>
    /// Waits for the end of the frame so food spawned in Start exists, then moves the first liquid
    /// food to spawnPos and releases its drag. When skinOnEggList has entries, those foods are
    /// freed from their touch and destroyed, an egg prefab plays OpenEgg, and a food from
    /// huraiEggInstance is created 0.15 below spawnPos with a new MTouch. After a frame that touch
    /// is released and the egg's render scale grows 0.3, 0.37 … 0.93 over ten steps 0.15 s apart.
    /// </summary>
    IEnumerator SpawnFoodCo()
    {
        yield return new WaitForEndOfFrame();

        List<EumsikGakChae> skinOnEggList = new List<EumsikGakChae>();
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0) {
            foreach (EumsikGakChae food in Singleton<EumsikJojulja>.Instance.tableFood) {
            }
        }


        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0) {
            LiquidFoodInstance liquidFood = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0];
            liquidFood.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            liquidFood.Object.drag.ReleaseTouch(false);
        }

        if (skinOnEggList.Count != 0) {
            for (int i = 0; i < skinOnEggList.Count; i++) {
                EumsikGakChae food = skinOnEggList[i];
                food.Object.drag.Touch = null;
                Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(food.Object);

            }
            GameObject eggObj = GameObject.Instantiate(eggPrefab);
            eggObj.transform.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            eggObj.GetComponent<Animation>().Play("OpenEgg");

            EumsikGakChae huraiEgg = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(huraiEggInstance);
            MTouch trickTouch = new MTouch();
            Singleton<EumsikJojulja>.Instance.CreateFood(huraiEgg,
                                                        trickTouch,
                                                       Singleton<GiguJojulja>.Instance.spawnPos.position + new Vector3(0, -0.15f, 0),
                                                       Quaternion.Euler(0, 0, 0),
                                                       false,
                                                       false,
                                                       10);
            yield return new WaitForEndOfFrame();

            huraiEgg.Object.drag.ReleaseTouch(false);
            int counter = 0;
            while(counter < 10){
                
                huraiEgg.Object.customRenderScale = Mathf.Lerp(0.3f, 1, (float) counter / 10f);
                counter++;
                yield return new WaitForSeconds(0.15f);
            }
        }
    
        yield return null;
    }

    public SoriJeryo fryingLoop;
    public GameObject eggPrefab;
    public EumsikBoksa huraiEggInstance;

}
