/*
 * Moves and draws one food object. Init calls Start to cache components and reset state, then
 * stores the EumsikGakChae and seeds both float positions from the current transform. Update eases
 * floatPos toward the target set by FloatTo while floating or eating. FixedUpdate then places the
 * transform: it follows the float target or the drag position when not dragging, and trails the
 * tool while dragging. Render builds a TRS matrix and passes it to Instance.RootRender with either
 * the caller's render queue or the shared top queue. playAnim starts Fill, which spawns liquid
 * pieces near the tool, plays a flow clip and then destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TulFoodGameObject : MonoBehaviour
{
	public EumsikGakChae Instance;
	[HideInInspector]
	public Transform trans;
	[HideInInspector]
	public bool floating;
	[HideInInspector]
	public bool eating;
	[HideInInspector]
	public int LastRenderQueue;
	[HideInInspector]
	public Vector3 Scale;
	[HideInInspector]
	public TulFoodDrag drag;
	[HideInInspector]
	public BoxCollider colBox;
	[HideInInspector]
	public float TestRadius;
	[HideInInspector]
	public bool falling;
	[HideInInspector]
	public bool destroying;
	private GameObject go;
	[HideInInspector]
	private EumsikJojulja EumsikJojulja;
	[HideInInspector]
	public bool attaching;
	[HideInInspector]
	public float zPosition;

	private Dictionary<int, EumsikGakChae> colliderToFoodInstance;
	public Vector3 floatPos;
	private Vector3 floatPosTarget;
	private Vector3 floatOffset;

	private Vector3 renderScale;
	public float attachScale = 1.0f;
	public float targetAttachScale;
	private bool shrinking;
	private bool frozen;
	public bool quickInit;

	void Start()
	{
		floating = false;
		eating = false;
		trans = transform;
		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		drag = GetComponent<TulFoodDrag>();
		colBox = GetComponent<BoxCollider>();
		TestRadius = 1.5f;
		go = gameObject;
		zPosition = 0;
		renderScale = Vector3.one;
		targetAttachScale = 0.5f;
		anim = GetComponent<Animation>();
	}

	internal void Init(EumsikGakChae instance, bool quickInit, System.IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
	{
		Debug.Log("Init!! " + instance.DisplayMesh);
		// Start is called directly so trans, drag and the EumsikJojulja reference exist before
		// floatPos reads trans.position below.
		Start();
		Instance = instance;
		this.quickInit = quickInit;

		gameObject.layer = layer;
		// Seeding floatPos and floatPosTarget with the same point means the floating lerps begin
		// at rest until FloatTo gives a new target.
		floatPos = trans.position;
		floatPosTarget = trans.position;
	}

    public void Render(ref int renderQueue)
	{
		// For example, renderScale one, attachScale 0.5 and a blueprint Scale of 2 give a uniform
		// scale of 1.
		Vector3 actualScale = renderScale * attachScale * Instance.OriginBlueprint.Scale;
		Matrix4x4 matrix = Matrix4x4.TRS(trans.position, trans.rotation, actualScale);
		// Falling or floating objects draw through the shared TopRenderQueue instead of the
		// caller's queue, and LastRenderQueue keeps MaxRenderQueue as it was read before the call.
		if (falling || floating)
		{
			int prevRenderQueue = EumsikJojulja.MaxRenderQueue;
			Instance.RootRender(ref matrix, go.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
			LastRenderQueue = prevRenderQueue;
		}
		else
		{
			Instance.RootRender(ref matrix, go.layer, ref renderQueue, true);
			// Records the caller's queue after RootRender returns, including any change made
			// through the ref.
			LastRenderQueue = renderQueue;
		}
	}

    public void ChangeLayersRecursively(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, layer);
        }
    }

	public void StartFloat(int Layer = -1)
	{

        // A value of -1 keeps the current layers; any other value is applied to this object and
        // every descendant.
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
			// t is deltaTime times 10, so at 60 fps floatPos closes about a sixth of the remaining
			// gap each frame.
			floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10f);
		}
	}

	void FixedUpdate()
	{
		if (!drag.isDragging)
		{
			if (floating)
			{
				// Inside FixedUpdate Time.deltaTime is the fixed step; with a 0.02 step the factor
				// is 2, and because Vector3.Lerp clamps t to 1 the transform lands right on the
				// target.
				Vector3 newPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100f);
				trans.position = newPos;
			}
			else
			{
				// When not floating, the same clamped lerp runs toward the drag component's
				// curDragPos.
				Vector3 newPos = Vector3.Lerp(floatPos, drag.curDragPos, Time.deltaTime * 100f);
				trans.position = newPos;
			}
		}
		else
		{
			// While dragging, the object trails the tool: x is offset by -0.1, y stays as it is
			// and z matches the tool.
			float speedMul = 1f;
			if (Singleton<ObeunJojulja>.Instance != null)
			{
				// With a 0.02 step, t is 0.06 normally and 0.6 while ObeunJojulja reports
				// movement.
				speedMul = ((!Singleton<ObeunJojulja>.Instance.isMoving) ? 1f : 10f);
			}
			Vector3 giguPos = new Vector3(Singleton<GiguJojulja>.Instance.toolGigu.transform.position.x - 0.1f, trans.position.y, Singleton<GiguJojulja>.Instance.toolGigu.transform.position.z);
			floatPos = Vector3.Lerp(floatPos, giguPos, Time.deltaTime * 3f * speedMul);
			trans.position = floatPos;
		}
	}

	public delegate void OnPinchDelegate();

	private EumsikMulchae.OnPinchDelegate OnPinch;

	public Color tgColor;

	public float multVal;

	public bool isFilled = false;

	public void playAnim()
	{
		StartCoroutine("Fill");

		// This runs only with more than one table liquid and a FryingPanController present. It
		// fades the child HuraiPanWater and adds a tenth of this tgColor to the first table
		// liquid's tgColor; red (1,0,0,1) adds (0.1,0,0,0.1).
		if(Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 1)
        {
			if (Singleton<FryingPanController>.Instance != null)
			{
				transform.GetComponentInChildren<HuraiPanWater>().SetFade();
				Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].Object.tgColor = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].Object.tgColor + (tgColor * 0.2f / 2);
			}
		}
	}

	public void SelectPop()
    {
		// Stopping coroutines here cancels a running Fill, so the object is not destroyed at the
		// end of the flow clip.
		StopAllCoroutines();
    }

	IEnumerator Fill()
	{
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FlowLiquid, 0.3f, -1f);

		if (Singleton<MixerController>.Instance != null)
		{

			// Spawns five liquid pieces around a point 0.02 above the tool, each jittered by a
			// random offset of length 0.02. Both branches do the same work, and nothing spawns
			// when neither controller exists.
			for (int i = 0; i < 5; i++)
			{
				Vector3 position = Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0, 0.02f, 0) + UnityEngine.Random.onUnitSphere * 0.02f;

				EumsikGakChae liquidFood = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(Instance.spawnInstance);
				MTouch touch = null;
				Singleton<EumsikJojulja>.Instance.CreateFood(liquidFood, touch, position, Quaternion.Euler(0, 0, 0), true, false, 10);

				// Each piece moves to layer 13, has collision detection enabled and gets a
				// ColliderDetection component.
				liquidFood.Object.gameObject.layer = 13;
				liquidFood.Object.GetComponent<Rigidbody>().detectCollisions = true;
				liquidFood.Object.gameObject.AddComponent<ColliderDetection>();
			}
		}
		else if (Singleton<TulController>.Instance != null)
		{
			for (int i = 0; i < 5; i++)
			{
				Vector3 position = Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0, 0.02f, 0) + UnityEngine.Random.onUnitSphere * 0.02f;

				EumsikGakChae liquidFood = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(Instance.spawnInstance);
				MTouch touch = null;
				Singleton<EumsikJojulja>.Instance.CreateFood(liquidFood, touch, position, Quaternion.Euler(0, 0, 0), true, false, 10);


				liquidFood.Object.gameObject.layer = 13;
				liquidFood.Object.GetComponent<Rigidbody>().detectCollisions = true;
				liquidFood.Object.gameObject.AddComponent<ColliderDetection>();
			}
		}

		this.GetComponent<Animation>().Play("flourPack_flow_v01");

		// Waiting for the clip's length lets the flow animation finish before the object is
		// destroyed.
		yield return new WaitForSeconds(this.GetComponent<Animation>().GetClip("flourPack_flow_v01").length);
		Destroy(this.gameObject);

		yield return null;
	}

	Animation anim;

	IEnumerator PickLiquid()
	{
		yield return new WaitForSeconds(0.2f);
		targetAttachScale = 0.2f;
		isFilled = false;

		yield return null;
	}

	internal void StartAttach()
	{
		attaching = true;
	}

	internal void CancelAttach(bool withSoundFx = true)
	{
		attaching = false;
	}

	public void OnPinchResolved()
	{
		// Returns quietly when no pinch handler is assigned.
		if (OnPinch == null)
		{
			return;
		}
		OnPinch();
	}

	public Vector3 GetCenter()
	{
		// TransformDirection applies only the rotation to rootAABBCenter, not position or scale,
		// and the result is then combined with Scale through Maegae3.UnitaryMul.
		return Maegae3.UnitaryMul(trans.TransformDirection(Instance.rootAABBCenter), Scale);
	}
}
