/*
 * Holds state for one food object and moves and draws it. FixedUpdate moves the transform toward
 * EumsikKkulGi.curDragPos, or toward a float target while floating, but only while the drag
 * component's isDragging is false. Update eases attachScale toward a target set by floating and
 * GiguJojulja's food scale. Render turns position, rotation and that scale into the matrix for the
 * EumsikGakChae instance. Init supplies Instance, which Render, GetCenter and collision handling
 * dereference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EumsikMulchae : MonoBehaviour
{
	public delegate void OnPinchDelegate();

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
	public EumsikKkulGi drag;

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

	/// <summary>
	/// Keyed by collider instance ID. A lookup miss falls back to Instance.
	/// </summary>
	private Dictionary<int, EumsikGakChae> colliderToFoodInstance = new Dictionary<int, EumsikGakChae>();

	public float customRenderScale = 1f;

	public float customRenderTgScale = 1f;

	/// <summary>
	/// Start point of FixedUpdate's lerp. Update eases it toward floatPosTarget while floating or
	/// eating.
	/// </summary>
	private Vector3 floatPos;

	private Vector3 floatPosTarget;

	private Vector3 floatOffset;

	private Vector3 renderScale;

	/// <summary>
	/// Current scale multiplier used by Render. Update lerps it toward targetAttachScale at rate 10
	/// per second.
	/// </summary>
	private float attachScale;

	public float targetAttachScale;

	private bool shrinking;

	private bool frozen;

	public bool quickInit;

	private OnPinchDelegate OnPinch;

	private SoriJeryo hitSc;

	public float AttachScale
	{
		get
		{
			return attachScale;
		}
		set
		{
			attachScale = value;
		}
	}

	public EumsikMulchae()
	{
		attachScale = 1f;
	}

	private void Start()
	{
		floating = false;
		eating = false;
		trans = base.transform;
		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		drag = GetComponent<EumsikKkulGi>();
		TestRadius = 1.5f;
		go = base.gameObject;
		zPosition = 0f;
		renderScale = Vector3.one;
		targetAttachScale = 1f;
	}

	/// <summary>
	/// Plays the hit sound only if no earlier hit sound is still playing. The relative-speed
	/// threshold is 0.2 for unsliced food and 0.5 for sliced food.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		if (hitSc == null || !hitSc.Source.isPlaying)
		{
			if (collision.relativeVelocity.magnitude > ((!Instance.Sliced) ? 0.2f : 0.5f))
			{
				hitSc = Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FoodHit, 0.6f, -1f);
			}
		}
	}

	/// <summary>
	/// Calls Start directly so the cached references exist at once. Unity's own Start call later
	/// resets floating, eating, zPosition and targetAttachScale but keeps Instance and quickInit.
	/// </summary>
	internal void Init(EumsikGakChae instance, Vector3 scale, bool quickInit, IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
	{
		Scale = scale;
		Start();
		Instance = instance;
		this.quickInit = quickInit;
		base.gameObject.layer = layer;
		floatPos = trans.position;
		floatPosTarget = trans.position;
	}

	/// <summary>
	/// Layer -1 keeps the current layer. The 0.2 scale target holds while floating, because Update
	/// overrides it only when not floating.
	/// </summary>
	public void StartFloat(int Layer = -1)
	{
		if (Layer != -1)
		{
			base.gameObject.layer = Layer;
		}
		floating = true;
		floatOffset = Vector3.zero;
		floatPos = trans.position;
		floatPosTarget = trans.position;
		targetAttachScale = 0.2f;
	}

	/// <summary>
	/// Has no effect while frozen.
	/// </summary>
	public void StopFloat()
	{
		if (!frozen)
		{
			floating = false;
			targetAttachScale = 1f;
			EumsikJojulja.MoveToFront(this);
		}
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

	public void Render(ref int renderQueue)
	{
		// Example: renderScale one, attachScale 0.5, blueprint scale 2 and DecoDish present gives
		// 0.5·2·1.3 = 1.3 on each axis.
		Vector3 s = renderScale * attachScale * Instance.OriginBlueprint.Scale * ((Singleton<DecoDishJojulja>.Instance != null) ? 1.3f : 1f);
		Matrix4x4 m = Matrix4x4.TRS(trans.position, trans.rotation, s);
		// Grounded food draws into the caller's queue and records it. Falling or floating food
		// draws into the shared TopRenderQueue and records MaxRenderQueue, which is read before
		// drawing.
		if (!falling && !floating)
		{
			Instance.RootRender(ref m, go.layer, ref renderQueue, true);
			LastRenderQueue = renderQueue;
			return;
		}
		int maxRenderQueue = EumsikJojulja.MaxRenderQueue;
		Instance.RootRender(ref m, go.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
		LastRenderQueue = maxRenderQueue;
	}

	private void Update()
	{
		// Falling food renders itself each frame, starting from queue 0.
		if (falling)
		{
			int renderQueue = 0;
			Render(ref renderQueue);
		}
		if (floating || eating)
		{
			floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10f);
		}
		if (!floating)
		{
			if (Singleton<GiguJojulja>.Instance != null)
			{
				targetAttachScale = Singleton<GiguJojulja>.Instance.foodScale * customRenderScale;
			}
			else
			{
				targetAttachScale = 1f;
			}
		}
		attachScale = Mathf.Lerp(attachScale, targetAttachScale, Time.deltaTime * 10f);
	}

	private void FixedUpdate()
	{
		if (drag.isDragging)
		{
			return;
		}
		if (floating)
		{
			// In FixedUpdate, deltaTime is the fixed step. At 0.02 s the factor is 2, which Lerp
			// clamps to 1, so the transform lands on the target each step.
			trans.position = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100f);
		}
		else
		{
			trans.position = Vector3.Lerp(floatPos, drag.curDragPos, Time.deltaTime * 100f);
		}
	}

	public EumsikGakChae FindFoodInstanceForCollider(Collider coll)
	{
		return Instance;
	}

	public EumsikGakChae FindFoodInstanceForColliderIncludeTrash(Collider coll)
	{
		if (colliderToFoodInstance.TryGetValue(coll.GetInstanceID(), out var value))
		{
			return value;
		}
		return Instance;
	}

	/// <summary>
	/// Casts along +z from 100 units behind this object at the given x and y. It returns the first
	/// box collider hit's instance, or Instance if none is hit.
	/// </summary>
	public EumsikGakChae GetFoodInstanceByPosition(Vector2 position)
	{
		Ray ray = new Ray(new Vector3(position.x, position.y, trans.position.z - 100f), Vector3.forward);
		BoxCollider[] components = GetComponents<BoxCollider>();
		foreach (BoxCollider boxCollider in components)
		{
			RaycastHit hitInfo = default(RaycastHit);
			if (boxCollider.Raycast(ray, out hitInfo, 1000f))
			{
				return FindFoodInstanceForCollider(boxCollider);
			}
		}
		return Instance;
	}

	/// <summary>
	/// Brings this food to the front and stops every coroutine on this component.
	/// </summary>
	public void SelectPop()
	{
		EumsikJojulja.MoveToFront(this);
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

	public void OnPinchResolved()
	{
		if (OnPinch != null)
		{
			OnPinch();
		}
	}

	public Vector3 GetCenter()
	{
		return Maegae3.UnitaryMul(trans.TransformDirection(Instance.rootAABBCenter), Scale);
	}
}
