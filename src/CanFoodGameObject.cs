/*
 * Places a can food object each physics step: it follows its drag, floats to a set target, or
 * glides toward the GiguJojulja toolGigu, and it also plays its pour sequence. Init links it to an
 * EumsikGakChae and calls Start first so cached components exist. Update eases floatPos toward
 * floatPosTarget, and FixedUpdate picks a mode from drag.isDragging and floating. playAnim starts
 * Fill, which for cans plays a clip, spawns pieces when a MeltingJojulja exists, then removes the
 * instance from tableFood and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CanFoodGameObject : MonoBehaviour
{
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
    public CanFoodDrag drag;

    public EumsikGakChae Instance;
    [HideInInspector]
    public BoxCollider colBox;
    [HideInInspector]
    public float TestRadius;
    [HideInInspector]
    public bool falling = false;
    [HideInInspector]
    public bool destroying = false;
    GameObject go;
    [HideInInspector]
    EumsikJojulja EumsikJojulja;

    [HideInInspector]
    public bool attaching;
    [HideInInspector]
    public float zPosition;

    Dictionary<int, EumsikGakChae> colliderToFoodInstance;
    /// <summary>
    /// Working position: Update eases it toward floatPosTarget, and FixedUpdate rewrites it on the
    /// toolGigu path.
    /// </summary>
    public Vector3 floatPos;
    private Vector3 floatPosTarget;
    private Vector3 floatOffset;
    private Vector3 renderScale;
    public float attachScale = 1f;
    /// <summary>
    /// Start sets it to 0.5, StartFloat to 0.07, StopFloat to 1 and PickLiquid to 0.2.
    /// </summary>
    public float targetAttachScale;
    bool shrinking;
    /// <summary>
    /// While set, StopFloat leaves floating and the target scale untouched.
    /// </summary>
    bool frozen;
    public bool quickInit = false;
    private EumsikMulchae.OnPinchDelegate OnPinch;
    
    public delegate void OnPinchDelegate();

    Animation anim;
    public Color tgColor;
    public float multVal;
    public bool isFilled = false;
    /// <summary>
    /// Init calls this as well, so floating and eating are reset again whenever an instance is
    /// linked.
    /// </summary>
    void Start()
    {
        floating = false;
        eating = false;
        trans = this.transform;
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        drag = GetComponent<CanFoodDrag>();
        colBox = GetComponent<BoxCollider>();
        TestRadius = 1.5f;

        go = gameObject;
        zPosition = 0f;
        renderScale = Vector3.one;
        targetAttachScale = 0.5f;
        anim = GetComponent<Animation>();
    }

    /// <summary>
    /// Links both ways through Instance and Instance.canObject. Both float positions start at the
    /// current position, so the Update easing has no gap to close until FloatTo sets a target.
    /// </summary>
    internal void Init(EumsikGakChae instance, bool quickInit, IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
    {
        Debug.Log("Init!! " + instance.DisplayMesh);
        Start();
        Instance = instance;
        this.quickInit = quickInit;
        Instance.canObject = this;
        gameObject.layer = layer;
        floatPos = trans.position;
        floatPosTarget = trans.position;
    }

    /// <summary>
    /// Depth-first: sets the layer on the given transform, then on every descendant.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;

        foreach(Transform child in trans)
        {
            ChangeLayersRecursively(child, layer);
        }
    }
    /// <summary>
    /// A Layer of -1 keeps the current layers. floatPos is reset but floatPosTarget is kept, so the
    /// object eases from where it stands toward the last FloatTo target.
    /// </summary>
    public void StartFloat(int Layer =-1)
    {
        if (Layer != -1)
        {
            gameObject.layer = Layer;
            ChangeLayersRecursively(trans, Layer);
        }
        floating = true;
        floatOffset = Vector3.zero;
        floatPos = trans.position;
        targetAttachScale = 0.07f;
    }

    public void StopFloat()
    {
        if (frozen)
        {
            return; 
        }
        floating = false;
        targetAttachScale = 1f;
    }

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

    void Update()
    {
        
        if (floating || eating)
        {
            // Frame-rate dependent: with deltaTime 0.016 it closes 16% of the gap per frame.
            floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10);
        }
    }

    void FixedUpdate()
    {
        if (!drag.isDragging)
        {
            // Inside FixedUpdate, deltaTime is the fixed step. With 0.02 the factor is 2, which
            // Vector3.Lerp clamps to 1, so the position lands on the target.
            if (floating)
            {
                // Standard Floating :: 
                Vector3 floatVec = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100);
                trans.position = floatVec;

            }
            else
            {
                Vector3 floatVec = Vector3.Lerp(floatPos, drag.curDragPos, Time.deltaTime * 100);
                trans.position = floatVec;

            }
        }
        else
        {
            //Floating To Gigu
            float speedMul = 3;
            // Takes x and z from the toolGigu and y from the current height plus 0.05, so with a
            // 0.02 step and factor 0.18 the object rises about 0.009 each step.
            Vector3 giguPos = new Vector3(Singleton<GiguJojulja>.Instance.toolGigu.transform.position.x, trans.position.y + 0.05f, Singleton<GiguJojulja>.Instance.toolGigu.transform.position.z);
            floatPos = Vector3.Lerp(floatPos, giguPos, Time.deltaTime * 3f * speedMul);

            trans.position = floatPos;
        }
    }

    /// <summary>
    /// With more than one table liquid and a FryingPanController, it also fades the child
    /// HuraiPanWater and adds a tenth of this tgColor to the first table entry's tgColor.
    /// </summary>
    public void playAnim()
    {
        StartCoroutine("Fill");
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 1 && Singleton<FryingPanController>.Instance != null)
        {
            GetComponentInChildren<HuraiPanWater>().SetFade();
            Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].Object.tgColor = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].Object.tgColor + tgColor * 0.2f * 0.5f;
            
        }
    }
    /// <summary>
    /// Stopping every coroutine also halts a running Fill before it destroys the object.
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
    /// Does nothing unless an OnPinch delegate has been assigned.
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
    /// rootAABBCenter is rotated into world orientation, then combined with Scale by
    /// Maegae3.UnitaryMul.
    /// </summary>
    public Vector3 GetCenter()
    {
        return Maegae3.UnitaryMul(trans.TransformDirection(Instance.rootAABBCenter), Scale);
    }

    /// <summary>
    /// For non-can instances nothing happens and the object stays in place.
    /// </summary>
    IEnumerator Fill()
    {   
        if(Instance.OriginBlueprint.isCan)
        {
            GetComponent<Animation>().Play("Can_flow_v01");
            yield return new WaitForSeconds(GetComponent<Animation>().GetClip("Can_flow_v01").length);
            if (Singleton<MeltingJojulja>.Instance != null)
            {
                // Twenty pieces at 0.025 s intervals, about half a second in all. Each sits 0.02
                // in a random direction from a point 0.1 below the can.
                for (int i = 0; i < 20; i++)
                {
                    Vector3 tgPosition = trans.position + UnityEngine.Random.onUnitSphere * 0.02f + new Vector3(0f, -0.1f, 0f);
                    EumsikGakChae decoEumsikGakChae = EumsikJojulja.CreateFoodInstance(Instance.spawnInstance);
                    MTouch touch = null;                    
                    EumsikJojulja.CreateFood(decoEumsikGakChae, touch, tgPosition,  Quaternion.Euler(0f, 0f,0f), true , false, 10);
                    decoEumsikGakChae.Object.gameObject.layer = 13;
                    decoEumsikGakChae.Object.GetComponent<Rigidbody>().detectCollisions = true;
                    decoEumsikGakChae.Object.gameObject.AddComponent<MeltingEumsik>();
                    decoEumsikGakChae.Object.trans.parent = Singleton<MeltingJojulja>.Instance.spawnHolder;
                    yield return new WaitForSeconds(0.025f);
                }
            }
            // The instance leaves tableFood before its object is destroyed.
            EumsikJojulja.tableFood.Remove(Instance);
            Destroy(gameObject);
        }    
        yield return null;
    }


    /// <summary>
    /// After 0.2 s it shrinks the target scale to 0.2 and clears isFilled.
    /// </summary>
    IEnumerator PickLiquid()
    {
        yield return new WaitForSeconds(0.2f);
        targetAttachScale = 0.2f;
        isFilled = false;
        yield return null;
    }
}
