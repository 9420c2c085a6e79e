/*
 * Keeps the render and float state of one food object. Init stores the scale, runs Start to cache
 * components, then sets the instance, quickInit, the layer and the float positions. Update eases
 * attachScale toward a target scale, which Render folds into a TRS matrix passed to
 * Instance.RootRender. FixedUpdate positions the transform from the float target or from
 * drag.curDragPos while drag.isDragging is false.
 */
using UnityEngine;
using System.Collections.Generic;
using Glaz3;

public class BreadGameObject : MonoBehaviour {

	public EumsikGakChae Instance;
	
	[HideInInspector]
	public Transform trans;
	
	[HideInInspector]
	public bool floating;
	
	[HideInInspector]
	public bool eating;
	
	public float AttachScale { get { return attachScale; } set { attachScale = value; } }
	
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

	GameObject go;
	
	[HideInInspector]
	EumsikJojulja EumsikJojulja;
	
	[HideInInspector]
	public bool attaching;
	
	
	[HideInInspector]
	public float zPosition;
	
	/// <summary>
	/// Looked up by collider instance ID; it stays null unless it is filled in somewhere.
	/// </summary>
	Dictionary<int,EumsikGakChae> colliderToFoodInstance;
	
	Vector3 floatPos;
	Vector3 floatPosTarget;
	Vector3 floatOffset;
	
	Vector3 renderScale;
	
	/// <summary>
	/// Starts at 1 from the constructor, so the object renders at full size until Update eases it
	/// toward its target.
	/// </summary>
	float attachScale;
	public float targetAttachScale;
	
	bool shrinking;
	bool frozen;
	
	public float customRenderScale = 1;
	public float customRenderTgScale = 1;
	public bool quickInit;

	public delegate void OnPinchDelegate();
	OnPinchDelegate OnPinch;

	SoriJeryo hitSc;
	
	public BreadGameObject() {
		attachScale = 1;
	}
	
	void Start() {
		floating = false;
		
		eating = false;
		
		trans = transform;
		
		EumsikJojulja = EumsikJojulja.Instance;
		
		drag = GetComponent<EumsikKkulGi>();
		
		TestRadius = 1.5f;
		
		go = gameObject;
		
		zPosition = 0;
		
		renderScale = Vector3.one;
		
		targetAttachScale = 1.0f;
		

	}

	void OnCollisionEnter(Collision collision){
		// No new hit sound plays while the previous one is still playing.
		if (hitSc != null && hitSc.Source.isPlaying)
			return;
		// Sliced food needs a relative impact speed above 0.5 to make the hit sound; other food
		// needs only 0.2.
		if (collision.relativeVelocity.magnitude > (Instance.Sliced?0.5f:0.2f)) {
			hitSc = Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FoodHit, 0.6f);
		}
	}

	
	internal void Init(EumsikGakChae instance, Vector3 scale, 
					   bool quickInit, System.IntPtr newBody,
					   bool fromKnownPosition = false,
					   int layer = 0) {
		Scale = scale;
		
		// Calling Start here caches components and resets fields before the instance is assigned.
		Start();
		
		
		
		this.Instance = instance;
		
		
		this.quickInit = quickInit;
		
		gameObject.layer = layer;
		
		floatPos = trans.position;
		floatPosTarget = trans.position;
		
	}
	
	public void StartFloat(int Layer=-1){
		if(Layer != -1)
			gameObject.layer = Layer;
		
		floating = true;
		floatOffset = Vector3.zero;
		floatPos = trans.position;
		floatPosTarget = trans.position;
		
		// Floating shrinks the target scale to 0.2; StopFloat sets it back to 1.0.
		targetAttachScale = 0.2f;
	}
	
	public void StopFloat() {
		if (frozen)
			return;
		
		floating = false;
		
		targetAttachScale = 1.0f;
	}
	
	
	public void FloatTo(Vector3 pos){
		floatPosTarget = pos;
	}
	
	
	
	internal bool CheckValidObject() {
		return true;
	}
	
	public void IgnoreAttaching() {
		drag.ignoreAttaching = true;
	}
	
	
	
	public void Render(ref int renderQueue) {
		// The final scale multiplies every factor. With renderScale 1, attachScale 0.2, blueprint
		// scale 2 and a tul factor of 1.5, it comes to 0.6.
		Vector3 actualScale = renderScale*attachScale*Instance.OriginBlueprint.Scale * (Instance.isTulFood?Instance.OriginBlueprint.tulBreadScale:1f) * (Instance.isMildaeFood? Instance.OriginBlueprint.mildaeBreadScale:1f);
		Matrix4x4 matrix = Matrix4x4.TRS (trans.position, trans.rotation, actualScale);

		// Falling or floating food draws into the shared TopRenderQueue, and LastRenderQueue keeps
		// the MaxRenderQueue read before drawing. Other food uses the caller's queue.
		if (falling || floating) {
			int prevRenderQueue = EumsikJojulja.MaxRenderQueue;
			
			Instance.RootRender(ref matrix, go.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
			
			LastRenderQueue = prevRenderQueue;
		} else {
			Instance.RootRender(ref matrix, go.layer, ref renderQueue, true);
			LastRenderQueue = renderQueue;
		}
	}

	
	void Update () {
		if (falling) {
			int renderQueue = 0;
			
			Render(ref renderQueue);
		}
		
		if (floating || eating) {
			floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime*10);
		}
		
		// When not floating, the target follows GiguJojulja.foodScale times customRenderScale, or
		// 1 when there is no GiguJojulja.
		if (!floating) {
			if (GiguJojulja.Instance != null)
				targetAttachScale = GiguJojulja.Instance.foodScale * customRenderScale;
			
			else
				targetAttachScale = 1;
		}
		
		attachScale = Mathf.Lerp(attachScale, targetAttachScale, Time.deltaTime*10);
	}
	
	void FixedUpdate() {
		if (!drag.isDragging) {
			if (floating) {
				// The factor deltaTime*100 is already 2 at a 0.02 fixed step, and Lerp clamps it
				// to 1, so the transform lands right on the target.
				Vector3 newPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime*100);
				
				trans.position = newPos;
			} else {
				Vector3 newPos = Vector3.Lerp(floatPos, drag.curDragPos, Time.deltaTime*100);
				
				trans.position = newPos;
			}
		}
	}

	
	public EumsikGakChae FindFoodInstanceForCollider(Collider coll) {
		// Returns Instance whatever collider is passed.
		return this.Instance;
	}
	
	public EumsikGakChae FindFoodInstanceForColliderIncludeTrash(Collider coll) {
		EumsikGakChae c;
		
		// Falls back to Instance when the map is null or has no entry for the collider.
		if (colliderToFoodInstance != null && colliderToFoodInstance.TryGetValue(coll.GetInstanceID(), out c)) {
			return c;
		}
		
		return this.Instance;
	}
	
	public EumsikGakChae GetFoodInstanceByPosition(Vector2 position) {
		// Casts along +z from 100 units in front of the transform's z at the given x,y. Whether a
		// box collider is hit or not, the result is Instance.
		Ray positionRay = new Ray(new Vector3(position.x, position.y, trans.position.z - 100.0f), Vector3.forward);

		foreach (var x in this.GetComponents<BoxCollider>()) {
			RaycastHit hit = new RaycastHit();
			
			if (x.Raycast(positionRay, out hit, 1000.0f)) {
				return FindFoodInstanceForCollider(x);			
			}	
		}

		return this.Instance; 
	}
	
	
	internal void StartAttach() {
		attaching = true;
	}
	
	internal void CancelAttach(bool withSoundFx = true) {
		attaching = false;
	}
	

	
	public void OnPinchResolved() {
		if (OnPinch == null)
			return;
		
		OnPinch();
	}
	
	public Vector3 GetCenter() { //첨에 GameObject의 position이랑 똑같다가
		//pinch하면 GameObject가 다른쪽으로 움직인다. 이
		//GameObject의 position이 바꼈기 때문에 aabbcenter를 transform의 world position으로
		//변환해야 한다. 
		return Maegae3.UnitaryMul(trans.TransformDirection(Instance.rootAABBCenter), Scale);
	}
}
