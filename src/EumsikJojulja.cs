/*
 * Spawns, tracks, draws and cuts food objects for the game scenes. Blueprints become instance
 * records with increasing IDs through CreateFoodInstance or CreateLiquidInstance, then the Create*
 * methods register each record in the active and table (or tool) lists and call an Instance*Object
 * method, which instantiates the right prefab, links record and object, and raises the matching
 * spawn event. Start must run before any Create* call, because it allocates the active and table
 * lists and caches the shader property IDs. Each frame OnTouch hands press touches to the drag
 * component under the finger, and LateUpdate walks activeFood and then activeLiquidFood with one
 * shared render-queue counter. Slice and Split cut a mesh with Hull, rebuild each piece as a new
 * recentred instance, and feed it back through the same creation path.
 */
using Telvorix.Diagnostics;
using NSPowerups;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EumsikJojulja : Singleton<EumsikJojulja>	// 음식생성 메니져
{
	/// <summary>
	/// Its return value multiplies Vector3.one to give the spawn scale in InstanceFoodObject,
	/// InstanceTulObject and InstanceFoodObjectWithBody; with no handler the factor is 1.
	/// </summary>
	public delegate float ComputeFoodScaleHandler (EumsikGakChae instance);
	/// <summary>
	/// Called by SolveSpawnPoint while the object's transform sits temporarily at the clamped
	/// position; whatever it returns becomes the spawn point.
	/// </summary>
	public delegate Vector3 ComputeFoodPositionHandler (EumsikMulchae fgo);
	public delegate void OnFoodGameObjectSpawnedHandler (EumsikMulchae fGo);
	public delegate void OnLiquidObjectSpawnedHandler (LiquidFoodGameObject fGo);
	public delegate void OnPackObjectSpawnedHandler (PackedFoodGameObject fGo);
	public delegate void OnCanOjectSpawnedHandler (CanFoodGameObject fGo);
	/// <summary>
	/// Raised by DestroyFoodGameObject after the instance's Object field has already been set to
	/// null, so handlers get the record but not the object.
	/// </summary>
	public delegate void OnFoodGameObjectDestroyedHandler (EumsikGakChae instance);

	/// <summary>
	/// LateUpdate starts its counter at this value every frame and passes it by reference to each
	/// object's Render, in list order.
	/// </summary>
	public static  int RenderBase = 2010;
	/// <summary>
	/// A static initializer evaluates this once, as 2010 + 80 = 2090; a later change to RenderBase
	/// does not update it.
	/// </summary>
	public static  int MaxRenderQueue = RenderBase + 80;

	public GameObject FoodPrefab;
	public GameObject LiquidPrefab;
	public GameObject BreadPrefab;
	public GameObject PackPrefab;
	public GameObject MilkPackPrefab;
	public GameObject CanPackPrefab;
	public GameObject TulPrefab;
	public GameObject EggPackPrefab;
    public GameObject eggPrefab;
    public EumsikBoksa huraiEggInstance;

	public Material FoodNoZMaterial;
	public Material FoodFrontMaterial;
	public Material FoodFrontTex2Material;
	public Material FoodBackMaterial;
	public Material ChocoCanFrontMaterial;
    public Material Liquid;
	public Material MixtureMaterial;
	public Material DecoCandyMaterial;
	public Material MildaeBreadMaterial;
	public Material DecoItemMaterial;
	public Material DecoCreamMaterial;
	public Material CanMaterial;
	public Material MainTulMaterial;
	public Material CandyPackageMaterial;

	/// <summary>
	/// Reset to 0 in Awake.
	/// </summary>
	[HideInInspector] public float LiftingDelay;
	public AnimationCurve FoodEatCurve;
	public AnimationCurve FoodEatScaleCurve;
	public AnimationCurve FoodSelectPopScaleCurve;
	
	/// <summary>
	/// Its order is the draw order in LateUpdate; MoveToFront moves an entry to the end.
	/// </summary>
	[HideInInspector] public List<EumsikGakChae> activeFood;
	/// <summary>
	/// Any contents assigned in the Inspector are discarded, because Start replaces this with a new
	/// list.
	/// </summary>
	public List<EumsikGakChae> tableFood;
	/// <summary>
	/// Receives new pieces from CreateFoodFromSlice, CreateFoodFromBodySlice and CreateFoodFromBody
	/// when no JuingongViewJojulja singleton exists, instead of tableFood.
	/// </summary>
	List<EumsikGakChae> toolFood = new List<EumsikGakChae>();
	public List<LiquidFoodInstance> activeLiquidFood;
	public List<LiquidFoodInstance> tableLiquidFood;
	[HideInInspector] public List<EumsikGakChae> liquidFood;
	
	List<EumsikGakChae> cachedFood;
	/// <summary>
	/// Stays null until SelectFood first runs; ClearFoodInstance checks for that.
	/// </summary>
	List<EumsikGakChae> selectedFood;
	
	public GameObject togoBox;
	public Texture curTogoBoxTexture;
	public Texture curTogoBoxRibbonTexture;
	/// <summary>
	/// Pre-incremented by both CreateFoodInstance and CreateLiquidInstance, so the first ID handed
	/// out is 1 and solid and liquid instances never share an ID within one controller.
	/// </summary>
	int nextInstanceID;

	public int MaxTableFood = 10;
	public int MaxPiecesPerCombination = 10;
	public int MaxSlicesPerFood = 20;
	public int SnapingDelayFrames = 15;
	public float FoodEatTime;
	public float LiftingDelayCuttingBoard = 0.06f;

	public float MinimumValidBoxArea = 1;
	public float MinDistanceToSeparate = 1;

	public float BaseFingerSize = 1;
	public float BaseLiftOffset = 1;

	[HideInInspector] public EumsikGakChae LastInteractedFoodInstance; // 마지막으로 선택된 음식
	public int FoodLayer;
	int RenderQuqueCounter=0;
	float lastSound;
	/// <summary>
	/// Radius of the sphere cast in OnTouch, copied from BaseFingerSize in Start.
	/// </summary>
	float fingerSize;
	/// <summary>
	/// Copied from BaseLiftOffset in Start.
	/// </summary>
	[HideInInspector] public float liftOffset;	// 음식을 들어올렸을때 높이
    [HideInInspector] public Mesh ShadowMesh;
	public Material ShadowMaterial;
	bool AllowInnerCollision = false;

	/// <summary>
	/// These shader property IDs stay 0 until Start fills them with Shader.PropertyToID.
	/// </summary>
	[HideInInspector] public int _MainTex;
	[HideInInspector] public int _SecTex;
	[HideInInspector] public int _Blend;
	[HideInInspector] public int _ModColor;
	[HideInInspector] public int _ModColorBlend;
	[HideInInspector] public int _SplatOffset;
	Dictionary<System.IntPtr, List<int>> playedSounds = new Dictionary<System.IntPtr, List<int>>();
	public float FryedThreshold = 0.5f;
	public float BoiledThreshold = 0.5f;
	public float BakedThreshold = 0.5f;
	public float DeepFrydedThreshold = 0.5f;

	int[] indexSoundTypes;
	int maxTypeSounds = 3;
	float playSoundsTime;

	public event OnFoodGameObjectSpawnedHandler OnFoodGameObjectSpawned;
	public event OnLiquidObjectSpawnedHandler OnLiquidObjectSpawned;
	public event OnPackObjectSpawnedHandler OnPackObjectSpawned;
	public event OnCanOjectSpawnedHandler OnCanObjectSpawned;
	public event ComputeFoodScaleHandler OnComputeFoodSpawnScale;
	public event ComputeFoodPositionHandler OnComputeFoodSpawnPosition;
	public event OnFoodGameObjectDestroyedHandler OnFoodGameObjectDestroyed;

	/// <summary>
	/// Set back to MaxRenderQueue (2090) in every Update.
	/// </summary>
	public int TopRenderQueue = 0;
	public float JubangTableFoodScale;
	public float TrayFoodScale;
	public float FridgeFoodScale;

	public GameObject foodGrpDrag;
	public GameObject mixtureMesh;
	public Texture defaultMixtureTex;
	public Texture emptyTex;
	public Material creamMat;
    public GameObject tulObj;
    public EumsikBoksa tulPrint;
    public List<int> tulIdx;
    public List<bool> tulFilled;
    public List<Material> tulMat;
    public List<GameObject> tultray;

	void Awake()
	{
		LiftingDelay = 0;
	}
	
	void Start()
	{
		// OnTouch receives this system's touch lists from here on, registered under
		// TouchWoosun.FOOD.
		Singleton<TouchSystem>.Instance.AddTouchDelegate (OnTouch, TouchWoosun.FOOD);
		
		// The food lists are created here rather than at declaration, so calling CreateFood or
		// CreateTableFood before Start fails on a null activeFood.
		activeFood = new List<EumsikGakChae>();
		tableFood = new List<EumsikGakChae>();
		activeLiquidFood = new List<LiquidFoodInstance>();
		tableLiquidFood = new List<LiquidFoodInstance>();
		liftOffset = BaseLiftOffset;
		fingerSize = BaseFingerSize;
		_MainTex = Shader.PropertyToID("_MainTex");
		_SecTex = Shader.PropertyToID("_SecTex");
		_Blend = Shader.PropertyToID("_Blend");
		_ModColor = Shader.PropertyToID("_ModColor");
		_ModColorBlend = Shader.PropertyToID("_ModColorBlend");
		_SplatOffset = Shader.PropertyToID("_SplatOffset");
	}

	/// <summary>
	/// Fills selectedFood with every active piece whose OriginInstanceID matches the given one.
	/// Pieces made by Slice and Split copy the original's OriginInstanceID, so selecting one piece
	/// selects all pieces cut from the same food.
	/// </summary>
	public void SelectFood(EumsikGakChae EumsikGakChae)
	{
		// A fresh list on each call, so the previous selection is dropped, not merged.
		selectedFood = new List<EumsikGakChae>();
		foreach(EumsikGakChae item in activeFood)
		{
			if(item.OriginInstanceID == EumsikGakChae.OriginInstanceID)
				selectedFood.Add(item);
		}
	}
	
	internal EumsikGakChae CreateFoodInstance(EumsikBoksa blueprint)
	{
		// Pre-increment: on a new controller the first call returns an instance with ID 1, the
		// next one ID 2.
		return new EumsikGakChae(blueprint, ++nextInstanceID, true);
	}
	
	internal LiquidFoodInstance CreateLiquidInstance(Mesh liquidMesh)
	{
		return new LiquidFoodInstance(liquidMesh, ++nextInstanceID, true);
	}
	
	/// <summary>
	/// The layer argument is ignored: it is replaced with 13 when a GiguJojulja singleton exists
	/// and with 11 otherwise. The instance goes into both lists before its object exists, and after
	/// instantiation its touch is released and the collider uses DisplayMesh.
	/// </summary>
	public EumsikMulchae CreateTableFood(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion rotation, int layer = 0)
	{
		activeFood.Add(instance);
		tableFood.Add(instance);
		
		
		if (Singleton<GiguJojulja>.Instance != null)
		{
			layer = 13;
		} else {
			layer = 11;
		}
		
		InstanceFoodObject(instance, position, rotation, true, false, layer);
		// Works only because InstanceFoodObject has just set instance.Object.
		instance.Object.GetComponent<EumsikKkulGi>().ReleaseTouch(false);
		instance.Object.transform.GetComponent<MeshCollider>().sharedMesh = instance.DisplayMesh;
		
		
		return instance.Object;
	}
	
	/// <summary>
	/// Instantiates FoodPrefab at the given pose, links record and object both ways, and computes a
	/// uniform scale from the scale hook. For example, a handler that returns 0.6 gives (0.6, 0.6,
	/// 0.6), and no handler gives (1, 1, 1). Init then runs, and after it the spawn event is
	/// raised.
	/// </summary>
	EumsikMulchae InstanceFoodObject (EumsikGakChae instance,
	                          Vector3 position,
	                          Quaternion quaternion,
	                          bool quickInit,
	                          bool fromKnownPosition = false,
	                          int layer = 0)
	{
		EumsikMulchae result = GameObject.Instantiate(FoodPrefab, position, quaternion).GetComponent<EumsikMulchae>();
		// The links are set before Init, so Init and the spawn handlers can already reach the
		// record through the object and the object through the record.
		instance.Object = result;
		result.Instance = instance;
		Vector3 scale = Vector3.one * (OnComputeFoodSpawnScale == null ? 1 : OnComputeFoodSpawnScale(instance));
		result.Init(instance, scale, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);
		
		if (OnFoodGameObjectSpawned != null)
			OnFoodGameObjectSpawned(result);
		
		return result;
	}
	
	/// <summary>
	/// Chooses the prefab by testing the liquid-pack flag first, so a liquid pack of EGG type still
	/// gets MilkPackPrefab, then the EGG type, and otherwise PackPrefab. In all three branches the
	/// quaternion argument is ignored in favour of PackPrefab's own rotation. Unlike
	/// InstanceFoodObject it does not assign instance.Object; callers use the returned object.
	/// </summary>
	PackedFoodGameObject InstancePackObject (EumsikGakChae instance,
	                                 Vector3 position,
	                                 Quaternion quaternion,
	                                 bool quickInit,
	                                 bool fromKnownPosition = false,
	                                 int layer = 0)
	{
		PackedFoodGameObject result = null;
		
		if (instance.OriginBlueprint.isLiquidPack)
		{
			result = GameObject.Instantiate(MilkPackPrefab, position, PackPrefab.transform.rotation).GetComponent<PackedFoodGameObject>();
			result.Init(instance, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);
		}
		else if (instance.OriginBlueprint.Type == EumsikJongryu.EGG) {
			result = GameObject.Instantiate(EggPackPrefab, position, PackPrefab.transform.rotation).GetComponent<PackedFoodGameObject>();
			result.Init(instance, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);
		}
		else
		{
			result = GameObject.Instantiate(PackPrefab, position, PackPrefab.transform.rotation).GetComponent<PackedFoodGameObject>();
			result.Init(instance, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);
		}
		
		if (OnPackObjectSpawned != null)
			OnPackObjectSpawned(result);
		
		return result;
	}
	
	/// <summary>
	/// The can takes CanPackPrefab's rotation, not the quaternion argument. After Init, its trans
	/// child gets the instance's DisplayMesh and a 180° turn about Y, and these overwrite whatever
	/// Init left there.
	/// </summary>
	CanFoodGameObject InstanceCanObject (EumsikGakChae instance,
	                           Vector3 position,
	                           Quaternion quaternion,
	                           bool quickInit,
	                           bool fromKnownPosition = false,
	                           int layer = 0)
	{
		CanFoodGameObject result = null;
		
		result = GameObject.Instantiate(CanPackPrefab, position, CanPackPrefab.transform.rotation).GetComponent<CanFoodGameObject>();
		result.Init(instance, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);
		result.trans.GetComponent<MeshFilter>().sharedMesh = instance.DisplayMesh;
		result.trans.localRotation = Quaternion.Euler(0, 180, 0);
		
		if (OnCanObjectSpawned != null)
			OnCanObjectSpawned(result);
		
		return result;
	}
	
	/// <summary>
	/// Builds a mould on FoodPrefab: the collider uses the blueprint's DisplayMesh, and the root is
	/// scaled by 12 before Init. When tulObj is given, a copy is parented under it at (0.75, 0.4,
	/// 0.75) scale, raised 0.0004 locally, and moved recursively to the "tool" layer.
	/// </summary>
	EumsikMulchae InstanceTulObject (EumsikGakChae instance,
	                          Vector3 position,
	                          Quaternion quaternion,
	                          bool quickInit,
	                          bool fromKnownPosition = false,
	                          int layer = 0,
	                          GameObject tulObj = null)
	{
        EumsikMulchae result = GameObject.Instantiate(FoodPrefab, position, quaternion).GetComponent<EumsikMulchae>();
		instance.Object = result;
		result.Instance = instance;
		result.GetComponent<MeshCollider>().sharedMesh = instance.OriginBlueprint.DisplayMesh;
		result.transform.localScale = Vector3.one * 12;

        if (tulObj != null)
        {
            GameObject tul = GameObject.Instantiate(tulObj, result.transform);
            tul.transform.localScale = new Vector3(0.75f, 0.4f, 0.75f);
            tul.transform.localPosition = new Vector3(0, 0.0004f, 0);
            tul.transform.localRotation = Quaternion.identity;
            MathHelperDonut.ChangeLayersRecursively(tul.transform, "tool");
        }


        Vector3 scale = Vector3.one * (OnComputeFoodSpawnScale == null ? 1 : OnComputeFoodSpawnScale(instance));
		result.Init(instance, scale, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);
		
		if (OnFoodGameObjectSpawned != null)
			OnFoodGameObjectSpawned(result);
		
		return result;
	}
	
	
	/// <summary>
	/// The prefab comes from GiguJojulja's liquid field, so this needs that singleton to exist. The
	/// instance colour goes both to Init and to the first child's material, together with the three
	/// _AddTex textures of the instance's front material.
	/// </summary>
	LiquidFoodGameObject InstanceLiquidObject (LiquidFoodInstance instance,
	                                           Vector3 position,
	                                           Quaternion quaternion,
	                                           bool quickInit,
	                                           bool fromKnownPosition = false,
	                                           int layer = 0)
	{
		LiquidFoodGameObject result = GameObject.Instantiate(Singleton<GiguJojulja>.Instance.liquid, position, quaternion).GetComponent<LiquidFoodGameObject>();
		instance.Object = result;
		result.Instance = instance;
		Vector3 scale = Vector3.one;
		Color col = instance.GetColor();
		result.Init(col, instance, scale, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);

		// Reading Renderer.material gives this renderer its own material copy, so the colour and
		// textures set below affect only this liquid object.
		Material mat = result.transform.GetChild(0).GetComponent<Renderer>().material;
        mat.SetColor("_Color", instance.GetColor());
        Debug.Log(instance.GetColor());
        mat.SetTexture("_AddTex", instance.frontMaterial.GetTexture("_AddTex"));
        mat.SetTexture("_AddTex2", instance.frontMaterial.GetTexture("_AddTex2"));
        mat.SetTexture("_AddTex3", instance.frontMaterial.GetTexture("_AddTex3"));

        if (OnLiquidObjectSpawned != null)
			OnLiquidObjectSpawned(result);
		
		return result;
	}
	/// <summary>
	/// Variant for the JuingongViewJojulja scene. holder is set before Init, and the touch, when
	/// there is one, goes to LiquidDragSikdang. It sets no instance.Object link and raises no spawn
	/// event.
	/// </summary>
	LiquidFoodGameObjectSikdang InstanceLiquidObjectInSikdang (Transform holder,
	                                           LiquidFoodInstance instance,
	                                           MTouch touch,
	                                           Vector3 position,
	                                           Quaternion quaternion,
	                                           bool quickInit,
	                                           bool fromKnownPosition = false,
	                                           int layer = 0)
	{
		LiquidFoodGameObjectSikdang result = GameObject.Instantiate(Singleton<JuingongViewJojulja>.Instance.liquid, position, quaternion).GetComponent<LiquidFoodGameObjectSikdang>();
		result.holder = holder;
		Vector3 scale = Vector3.one;
		Color col = instance.GetColor();
		result.Init(col,instance, scale, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);

		if(touch!=null)
		{
			result.GetComponent<LiquidDragSikdang>().TakeTouch(touch, true);
		}
		return result;
	}
	
	///<summary>
	/// Sets the top render queue of the given object to meake sure that it is dranw by the shaders to the right.
	///</summary>
	internal void MoveToFront(EumsikMulchae fgo)
	{
		activeFood.Remove(fgo.Instance);
		activeFood.Add(fgo.Instance);
	}
	
	internal void RemoveFromTableFood(EumsikGakChae EumsikGakChae)
	{
		// An instance that is not in tableFood is ignored.
		if (!tableFood.Contains(EumsikGakChae))
			return;
		
		tableFood.Remove(EumsikGakChae);
	}
	internal void RemoveFromTableLiquid(LiquidFoodInstance liquid)
	{
		if (!tableLiquidFood.Contains(liquid))
			return;
		
		tableLiquidFood.Remove(liquid);
	}
	
	internal void addTableLiquid(LiquidFoodInstance lqd)
	{
		// No duplicate check: adding the same liquid twice leaves two entries.
		tableLiquidFood.Add(lqd);
	}
	
	/// <summary>
	/// Registers the instance, builds its object, and optionally hands it the touch before the
	/// validity check runs. The collider is then switched to the blueprint's HullMesh, and the
	/// transform's local scale is overwritten: uniformly with ColMeshSCale when GiguJojulja exists,
	/// otherwise with the SikdangColMeshScale vector. Physics is then frozen, and chocolate food
	/// gets a decoration child in topping scenes.
	/// </summary>
	internal void CreateFood(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0)
	{
		tableFood.Add(instance);
		activeFood.Add(instance);
		
		InstanceFoodObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);
		if (touch != null)
		{
			instance.Object.GetComponent<EumsikKkulGi>().TakeTouch(touch, true);
		}
		// Runs while the collider still has whatever mesh Init or the prefab gave it, before the
		// HullMesh swap below.
		instance.Object.CheckValidObject();
		instance.Object.transform.GetComponent<MeshCollider>().sharedMesh = instance.OriginBlueprint.HullMesh;
		if (Singleton<GiguJojulja>.Instance != null)
		{
			float size = instance.OriginBlueprint.ColMeshSCale;
			instance.Object.transform.localScale = new Vector3(size, size, size);
		}
		else
		{
			instance.Object.transform.localScale = instance.OriginBlueprint.SikdangColMeshScale;
		}
		
		// A kinematic body that skips collision detection is moved only by its drag component, not
		// by the physics engine.
		instance.Object.GetComponent<Rigidbody>().isKinematic = true;
		instance.Object.GetComponent<Rigidbody>().detectCollisions = false;
		
		// With a TopingController present, chocolate food gets a CreamObject child placed at its
		// CreamMesh Y/Z offsets on layer 16.
		if (Singleton<TopingController>.Instance != null)
		{
			if (instance.isChocolateFood)
			{
				GameObject creamParticle = GameObject.Instantiate(instance.OriginBlueprint.CreamObject);
				creamParticle.transform.SetParent(instance.Object.transform);
				creamParticle.transform.localRotation = Quaternion.identity;
				creamParticle.transform.localScale = Vector3.one;
				creamParticle.transform.localPosition = new Vector3(0, creamParticle.GetComponent<CreamMesh>().offsetY, creamParticle.GetComponent<CreamMesh>().offsetZ);
				creamParticle.layer = 16;
			}
		}
		// With a TopingDomaJojulja present, chocolate food instead gets CreamObjectB, placed at
		// its PowderMesh offsets, and every vertex colour becomes white with alpha 0.
		if(Singleton<TopingDomaJojulja>.Instance != null)
		{
			if (instance.isChocolateFood)
			{ 
				GameObject creamParticle = GameObject.Instantiate(instance.OriginBlueprint.CreamObjectB);
				creamParticle.transform.SetParent(instance.Object.transform);
				creamParticle.transform.localRotation = Quaternion.identity;
				creamParticle.transform.localScale = Vector3.one;
				creamParticle.transform.localPosition = new Vector3(0, creamParticle.GetComponent<PowderMesh>().offsetY, creamParticle.GetComponent<PowderMesh>().offsetZ);
				creamParticle.layer = 16;
				// The vertex colours are written through sharedMesh, so every object that uses the
				// same mesh sees them.
				Color32[] tt = new Color32[creamParticle.transform.GetComponent<MeshFilter>().sharedMesh.vertexCount];
				for (int cntV = 0; cntV < creamParticle.transform.GetComponent<MeshFilter>().sharedMesh.vertexCount; cntV++)
				{
					tt[cntV] = new Color32(255, 255, 255, 0);
				}
				creamParticle.transform.GetComponent<MeshFilter>().sharedMesh.colors32 = tt;
			}
		}		
	}
	
	/// <summary>
	/// Same registration as CreateFood but for liquids: the touch, when given, goes to LiquidDrag.
	/// </summary>
	internal void CreateLiquid(LiquidFoodInstance instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0)
	{
		tableLiquidFood.Add(instance);
		activeLiquidFood.Add(instance);
		
		InstanceLiquidObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);
		if (touch != null)
		{
			instance.Object.GetComponent<LiquidDrag>().TakeTouch(touch, true);
		}
		
	}
	
	/// <summary>
	/// The touch goes to PackFoodDrag on the returned object, since InstancePackObject does not set
	/// instance.Object.
	/// </summary>
	internal void CreatePack(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0)
	{
		tableFood.Add(instance);
		activeFood.Add(instance);
		
		PackedFoodGameObject pObj = InstancePackObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);
		if (touch != null)
		{
			pObj.GetComponent<PackFoodDrag>().TakeTouch(touch, true);
		}
		
	}
	
	internal void CreateCan(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0)
	{
		tableFood.Add(instance);
		activeFood.Add(instance);
		
		CanFoodGameObject pObj = InstanceCanObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);
		if (touch != null)
		{
			pObj.GetComponent<CanFoodDrag>().TakeTouch(touch, true);
		}
		
	}
	
	/// <summary>
	/// In the mixer or mould-tool branch the instance is never added to tableFood or activeFood, so
	/// LateUpdate does not draw it through this controller and RestoreTableFoodToTray does not see
	/// it.
	/// </summary>
	internal void CreateTul(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0, GameObject tulObj = null)
	{
		// Over the mixer or the mould tool the mould is a shaker that pours its pieces (TulFoodGameObject.Fill).
		if (Singleton<MixerController>.Instance != null || Singleton<TulController>.Instance != null)
		{
			TulFoodGameObject tulFood = GameObject.Instantiate(TulPrefab, position, quaternion).GetComponent<TulFoodGameObject>();
			tulFood.Init(instance, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);
			tulFood.GetComponent<TulFoodDrag>().TakeTouch(touch, true);
			return;
		}
		tableFood.Add(instance);
		activeFood.Add(instance);
        // This flag makes RestoreTableFoodToTray call AddTulFood for this entry instead of
        // AddFood.
        instance.isTulFood = true;

        EumsikMulchae result = InstanceTulObject(instance, position, quaternion, quickInit, fromKnownPosition, layer, tulObj);
		if (touch != null)
		{
			result.GetComponent<EumsikKkulGi>().TakeTouch(touch, true);
		}
		
	}

	/// <summary>
	/// Registers the liquid in both lists; the touch, when given, is handed over inside
	/// InstanceLiquidObjectInSikdang.
	/// </summary>
	internal void CreateLiquidInSikdang(Transform holder, LiquidFoodInstance instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0)
	{
		tableLiquidFood.Add(instance);
		activeLiquidFood.Add(instance);
		
		InstanceLiquidObjectInSikdang(holder,instance, touch, position, quaternion, quickInit, fromKnownPosition, layer);
	}
	
	/// <summary>
	/// Identical to CreateLiquid except that it also runs CheckValidObject on the new liquid
	/// object.
	/// </summary>
	internal void CreateLiquidTray(LiquidFoodInstance instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0)
	{
		tableLiquidFood.Add(instance);
		activeLiquidFood.Add(instance);
		
		InstanceLiquidObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);
		if (touch != null)
		{
			instance.Object.GetComponent<LiquidDrag>().TakeTouch(touch, true);
		}
		instance.Object.CheckValidObject();
	}
	
	/// <summary>
	/// Only unregisters the instance from the selection, active and table lists; the game object is
	/// left as it is.
	/// </summary>
	internal void ClearFoodInstance(EumsikGakChae food)
	{
		// selectedFood is null until SelectFood has run at least once.
		if (selectedFood != null && selectedFood.Contains(food))
			selectedFood.Remove(food);
		
		if (activeFood.Contains(food)){
			activeFood.Remove(food);
		}
		if (tableFood.Contains(food))
			tableFood.Remove(food);
	}

	internal void ClearLiquidInstance(LiquidFoodInstance food)
	{		
		if (activeLiquidFood.Contains(food))
			activeLiquidFood.Remove(food);
		
		if (tableLiquidFood.Contains(food))
			tableLiquidFood.Remove(food);
	}

	/// <summary>
	/// Repeated calls are harmless: once instance.Object is null the method returns early.
	/// Otherwise it flags the object as destroying, unregisters the instance, drops
	/// LastInteractedFoodInstance if it belongs to this object's root, destroys the object, unlinks
	/// it, and raises the destroyed event.
	/// </summary>
	internal void DestroyFoodGameObject(EumsikMulchae EumsikMulchae)
	{
		EumsikGakChae instance = EumsikMulchae.Instance;
		
		if (instance.Object == null)
			return;
		
		EumsikMulchae.destroying = true;
		
		ClearFoodInstance(instance);
		
		// The comparison is against the root instance's object, so the last-interacted reference
		// is also cleared when it points to a piece whose root is being destroyed.
		if (LastInteractedFoodInstance != null && LastInteractedFoodInstance.rootFoodInstance.Object == EumsikMulchae)
			LastInteractedFoodInstance = null;
		
		// Unity defers Object.Destroy to the end of the current frame, so the object stays
		// reachable until then even though its record is already unlinked.
		GameObject.Destroy(instance.Object.gameObject);
		
		instance.Object = null;
		
		if (OnFoodGameObjectDestroyed == null)
			return;
		
		OnFoodGameObjectDestroyed(instance);
	}

	/// <summary>
	/// Same sequence as DestroyFoodGameObject without the LastInteracted check or any event.
	/// </summary>
	internal void DestroyLiquidFoodGameObject(LiquidFoodGameObject liquidObject)
	{
		LiquidFoodInstance instance = liquidObject.Instance;
		
		if (instance.Object == null)
			return;
		
		liquidObject.destroying = true;
		
		
		ClearLiquidInstance(instance);
		
		
		GameObject.Destroy(instance.Object.gameObject);
		
		instance.Object = null;
		
	}
	
	/// <summary>
	/// Only resets the cup's filling; no list is touched.
	/// </summary>
	internal void DestroyLiquidObject(CupWater cw)
	{
		Debug.Log("FoodController__DestroyLiquidObject");
		cw.InitFilling();
	}

	/// <summary>
	/// Only unregisters the liquid; its game object, if any, stays in the scene.
	/// </summary>
	internal void DestroyLiquidObject(LiquidFoodInstance liquidFinst)
	{
		ClearLiquidInstance(liquidFinst);
	}

	/// <summary>
	/// Returns the live list, not a copy, so callers that add or remove entries change this
	/// controller's state.
	/// </summary>
	public List<EumsikGakChae> GetTableFood()
	{
		return tableFood;
	}

	/// <summary>
	/// Destroys the object of every table entry and removes it from activeFood, then empties
	/// tableFood. It expects every entry to still have an Object. Entries stay in tableFood until
	/// the final Clear, which is why a plain index loop over the original count works here.
	/// </summary>
	public void DestroyTableFood()
	{
		List<EumsikGakChae> removeFoodInstance = tableFood;
		
		int top = tableFood.Count;
		for (int i = 0; i < top; i++)
		{
			EumsikGakChae instance = tableFood[i];
			EumsikMulchae go = instance.Object;
			
			activeFood.Remove(go.Instance);
			
			Object.Destroy(go.gameObject);
		}
		
		tableFood.Clear();
	}

	/// <summary>
	/// Unless fromKnownPosition is set, clamps the object's XY position so its TestRadius stays
	/// above the ground and inside the walls. Missing markers default to ground 0 and walls at
	/// -1000 and 1000. Example: TestRadius 0.5, ground Y 0 and left wall X -3 turn (-3.2, 0.1) into
	/// (-2.5, 0.5). The position hook, if any, gets the final word.
	/// </summary>
	public Vector2 SolveSpawnPoint(EumsikMulchae fgo, bool fromKnownPosition = false, bool checkSafeSpot = true)
	{
		// The implicit Vector3-to-Vector2 conversion drops z, so the result carries only x and y.
		Vector2 position = fgo.trans.position;
		
		if (!fromKnownPosition)
		{
			float y = (Singleton<GroundMarker>.Instance == null) ? 0.0f : Singleton<GroundMarker>.Instance.Y;
			float leftX = (Singleton<LeftWallMarker>.Instance == null) ? -1000.0f : Singleton<LeftWallMarker>.Instance.X;
			float rightX = (Singleton<RightWallMarker>.Instance == null) ? 1000.0f : Singleton<RightWallMarker>.Instance.X;
			
			if (position.y < y + fgo.TestRadius)
				position.y = y + fgo.TestRadius;
			
			if (position.x < leftX + fgo.TestRadius)
				position.x = leftX + fgo.TestRadius;
			
			if (position.x > rightX - fgo.TestRadius)
				position.x = rightX - fgo.TestRadius;
		}
		
		if (OnComputeFoodSpawnPosition != null)
		{
			// The transform is moved only for the duration of the hook call and then restored, so
			// the hook can read the candidate position from fgo.trans.
			Vector3 savedPosition = fgo.trans.position;
			
			fgo.trans.position = position;
			
			position = OnComputeFoodSpawnPosition(fgo);
			
			fgo.trans.position = savedPosition;
		}
		return position;
	}
	
	
	/// <summary>
	/// For each Press touch, casts a sphere of radius fingerSize up to 1000 units along the camera
	/// ray. Among the hits, the last one with both EumsikMulchae and EumsikKkulGi becomes the food
	/// target, and the last one with LiquidFoodGameObject becomes the liquid target. Both targets
	/// share one collider variable, so the collider passed on is whichever of them was found later,
	/// and a single press can reach a food and a liquid drag.
	/// </summary>
	void OnTouch (List<MTouch> touches)
	{
		foreach (MTouch item in touches)
		{
			if (item.State == MTouchState.Press)
			{
				// SphereCastAll returns hits in no guaranteed distance order, so "last in the
				// array" is not necessarily the nearest or the farthest.
				RaycastHit[] hits = Physics.SphereCastAll(item.ToRay(Singleton<GameCamera>.Instance.GetComponent<Camera>()), fingerSize, 1000);
				Collider selectedFoodCollider = null;
				EumsikKkulGi selectedFoodFinger = null;
				LiquidDrag selectedLiquidFinger=null; 

				foreach (RaycastHit hit in hits)
				{
					EumsikMulchae fgo = hit.collider.GetComponent<EumsikMulchae>();
					if (fgo != null)
					{
						EumsikKkulGi fd = fgo.GetComponent<EumsikKkulGi>();
						
						if (fgo != null && fd != null)
						{
							selectedFoodCollider = hit.collider;
							selectedFoodFinger = fd;
						}
					}

					LiquidFoodGameObject fgo2 = hit.collider.GetComponent<LiquidFoodGameObject>();
					if (fgo2!=null)
					{
						LiquidDrag fd = fgo2.GetComponent<LiquidDrag>();
						if(fgo2 != null && fgo2 != null)
						{
							selectedFoodCollider = hit.collider;
							selectedLiquidFinger = fd;
						}
					}

				}
				
				if (selectedFoodFinger != null)
				{
					selectedFoodFinger.OnTouchPress(item, selectedFoodCollider);
				}
				if(selectedLiquidFinger != null)
				{
					selectedLiquidFinger.OnTouchPress(item, selectedFoodCollider);
				}
			}
		}
	}
	
	/// <summary>
	/// Moves everything on the table to a single empty tray spot: first solid food from the end of
	/// tableFood, then liquids.
	/// </summary>
	public void RestoreTableFoodToTray()
	{
		Debug.Log("restore! " + tableFood.Count + " " + tableLiquidFood.Count);
		
		SunbanJijum spot = Singleton<SunbanJojulja>.Instance.FindEmptySpot();
		// Counted beforehand so each AddChocolateFood call gets the total; with three table items
		// of which two are chocolate, both chocolate calls receive 2 along with their own
		// chocoIdx.
		int chocoCnt = 0;
		for (int i = 0; i < tableFood.Count; i++)
		{
			if (tableFood[i].isChocolateFood)
			{
				chocoCnt++;
			}
		}
		List<EumsikGakChae> removeFoodInstance = tableFood;

        // This loop does not remove the entry itself; it ends only if each spot.Add* call removes
        // the last tableFood entry, otherwise it keeps processing the same item.
        while (tableFood.Count != 0) {
            EumsikGakChae fgo = tableFood[tableFood.Count - 1];
            if (fgo.isTulFood)
            {
                spot.AddTulFood();
            }
            else if (fgo.isChocolateFood)
            {
                spot.AddChocolateFood(fgo.Object, 0f, 0f, false, true, fgo.Object.Instance.chocoIdx, chocoCnt);
            }
            else {
                spot.AddFood(fgo.Object, 0, 0, false, true);
            }
        }
		
		List<LiquidFoodInstance> removeLiquidFoodInstance = tableLiquidFood;
		while (tableLiquidFood.Count != 0)
		{
            Debug.Log("ddddddd");
			LiquidFoodInstance fgo = tableLiquidFood[tableLiquidFood.Count - 1];
			spot.AddTrayLiquid(fgo, 0);
			
			// Unlike the solid-food loop, the liquid loop removes its entry here, which is what
			// lets it end.
			ClearLiquidInstance(fgo);
		}
		
	}
	
	
	
	void Update()
	{
		// Runs before LateUpdate, so every frame the counter starts again at 2090 ahead of
		// drawing.
		TopRenderQueue = MaxRenderQueue;
	}
	
	/// <summary>
	/// A single counter starting at RenderBase (2010) is passed through all solid food and then all
	/// liquids, so in this sequence liquids always come after every solid food; entries without an
	/// object are skipped.
	/// </summary>
	void LateUpdate()
	{
		int rb = RenderBase;
		foreach(EumsikGakChae item in activeFood)
		{
			if (item.Object != null)
				item.Object.Render(ref rb);
		}
		
		foreach (LiquidFoodInstance item in activeLiquidFood)
		{
			if (item.Object != null)
				item.Object.Render(ref rb);
		}
	}

	/// <summary>
	/// Samples six screen points from p back to lastTouchP (t = 0, 0.2, …, 1), casts a 10-unit ray
	/// from each, and collects each distinct EumsikMulchae hit. For example, p = (100, 0) and
	/// lastTouchP = (0, 0) give x = 100, 80, 60, 40, 20, 0. It returns null, not an empty list,
	/// when the touch has not moved or nothing was hit.
	/// </summary>
	public List<EumsikMulchae> HitTestLine(Vector3 lastTouchP, Vector3 p)
	{
		List<EumsikMulchae> foodList = new List<EumsikMulchae>();
		Vector3 d = p - lastTouchP;
		float mag = d.magnitude;
		// Exact zero: any nonzero movement, however small, goes on to sampling.
		if (mag == 0)
			return null;
		int n = 5;
		
		List<Vector3> mousePositons = new List<Vector3>(n+1);
		mousePositons.Add(p);
		for (int i =1; i <= n; i++)
		{
			float t = (float)i/(float)n;
			Vector3 v = Vector3.Lerp(p, lastTouchP, t);
			mousePositons.Add(v);
		}
		
		Ray[] rays = new Ray[n+1];
		
		EumsikMulchae fgoTemp = null;
		for (int i = 0; i <= n; i++)
		{
			rays[i] = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(mousePositons[i]);
			RaycastHit[] hits = Physics.RaycastAll(rays[i], 10.0f);
			foreach (RaycastHit hit in hits)
			{
				EumsikMulchae fgo = hit.collider.GetComponent<EumsikMulchae>();
				fgoTemp = fgo;
				if (fgoTemp != null)
				{
					if (!foodList.Contains(fgoTemp))
					{
						foodList.Add(fgoTemp);
					}
				}
			}
		}
		if (foodList.Count == 0)
		{
			return null;
		}
		
		return foodList;
	}

	
	/// <summary>
	/// Maps the world slice centre into the food mesh's own space, through the plate transform and
	/// then the inverse of objectTransform. Hull.Piece then splits off the part within radius of
	/// that point. The cut-off piece becomes a static plate food on the plate's spot, and the
	/// remainder becomes a new draggable body.
	/// </summary>
	public void Slice(EumsikGakChae fgoInstance, JubangPlateFood jpFood, Vector3 sliceCenPos, float radius, MTouch touch)
	{
		// Both matrices are captured before any new object is created, so the pieces are placed
		// relative to the food's pose at the moment of the cut.
		Matrix4x4 prevFoodLocalToWorld = jpFood.transform.localToWorldMatrix;
		Matrix4x4 prevRenderTransform = fgoInstance.objectTransform;
		
		
		Matrix4x4 worldToFood = fgoInstance.objectTransform.inverse * jpFood.transform.worldToLocalMatrix;
		Vector3 foodCenPosLocal = worldToFood.MultiplyPoint(sliceCenPos);
		
		
		//--- 떼어낼 영역 추출
		Mesh foodMesh = fgoInstance.DisplayMesh;
		Hull hull = new Hull(foodMesh);
		Hull separatedHull, remainingHull;
		hull.Piece(foodCenPosLocal, radius, out separatedHull, out remainingHull);
		
		Mesh slicedMesh = separatedHull.GetMesh();
		Mesh remainedMesh = remainingHull.GetMesh();
		
		
		EumsikGakChae remainedInstance = null;
		EumsikGakChae sliceInstance = null;
		// Both instance arguments are null, so each call builds a fresh EumsikGakChae carrying the
		// original's blueprint and OriginInstanceID.
		CompleteSideSlice(slicedMesh, remainedInstance, fgoInstance, prevFoodLocalToWorld, prevRenderTransform, touch, true, jpFood.Spot);
		CompleteSideSlice(remainedMesh, sliceInstance, fgoInstance, prevFoodLocalToWorld, prevRenderTransform, touch, false, jpFood.Spot);

    }
	
	/// <summary>
	/// Recentres the piece mesh in X and Y on its bounds centre (Z is untouched) and stores the
	/// hull data. It then places the new object where the piece already appeared. Example: bounds
	/// centre (0.2, -0.1) under an identity rotation at render position (1, 2, 3) shifts the
	/// vertices by (-0.2, 0.1) and spawns the object at (1.2, 1.9, 3).
	/// </summary>
	void CompleteSideSlice(Mesh mesh,
	                             EumsikGakChae EumsikGakChae,
	                             EumsikGakChae originFoodInstance,
	                             Matrix4x4 prevFoodLocalToWorld,
	                             Matrix4x4 prevRenderTransform,
	                             MTouch touch,
	                             bool staticFood,
								JubangPlateSpot jpSpot
	                             )
	{
		if (EumsikGakChae == null)
			EumsikGakChae = new EumsikGakChae(originFoodInstance.OriginBlueprint, originFoodInstance.OriginInstanceID, false);

		// Copies the cooking state, so a piece keeps the cooking progress of the food it came
		// from.
		EumsikGakChae.CopyCookingState(originFoodInstance);
		
		//--- mesh 버텍스를 모두 허공에 떠있게끔 위치 조정
		Vector3[] verts = mesh.vertices;
		float meshCenterX = mesh.bounds.center.x;
		float meshCenterY = mesh.bounds.center.y;
		
		// Triangles and area are taken before the shift. Area does not change under translation,
		// and the triangle points are shifted by the same centre below, so both stay consistent
		// with the recentred vertices.
		Vector2[] texCoords = ConstructHullTriangleFromMesh(mesh);
		float area = ConstructHullAreaFromMesh(mesh);
		
		for (int i = 0; i < verts.Length; i++)
		{
			verts[i].x -= meshCenterX;
			verts[i].y -= meshCenterY;
		}
		
		for (int i = 0; i < texCoords.Length; i++)
		{
			texCoords[i].x -= meshCenterX;
			texCoords[i].y -= meshCenterY;
		}
		
		mesh.vertices = verts;
		// After the shift, the bounds centre lies on the local Z axis.
		mesh.RecalculateBounds();
		EumsikGakChae.HullTriangles = texCoords;
		EumsikGakChae.HullArea = area;
		EumsikGakChae.DisplayMesh = mesh;
		
		Matrix4x4 renderMat = prevFoodLocalToWorld * prevRenderTransform;
		Vector3 renderPosition = (Vector3) renderMat.GetColumn(3);
		// MultiplyVector applies the matrix's rotation and scale to the centre offset without its
		// translation; only the resulting X and Y are added to the position.
		Vector3 translate = renderMat.MultiplyVector(new Vector3(meshCenterX, meshCenterY));
		renderPosition.x += translate.x;
		renderPosition.y += translate.y;
		
		// Recovers the rotation from the matrix's forward (column 2) and up (column 1) axes.
		Quaternion rot = Quaternion.LookRotation(renderMat.GetColumn(2), renderMat.GetColumn(1));
		
		
		// The static side goes to the plate at scale 0.4 on layer 13. The other side becomes a
		// free body that takes the touch, acts as its own root, recomputes its bounds, and gets a
		// fixed render transform (0.015 up, 90° about Y).
		if(staticFood){
			CreateFoodFromSlice(jpSpot, staticFood, EumsikGakChae, renderPosition, rot, new Vector3(0.4f, 0.4f, 0.4f), touch, true, 13);
		}
		else
		{
			CreateFoodFromBodySlice(EumsikGakChae, renderPosition, rot, Vector3.one, false, 13);
			if (touch != null)
			{
				EumsikGakChae.Object.GetComponent<EumsikKkulGi>().TakeTouch(touch, true);
			}
			EumsikGakChae.rootFoodInstance = EumsikGakChae;
			EumsikGakChae.rootFoodInstance.RootComputeAABB();
			EumsikGakChae.rootFoodInstance.Object.CheckValidObject();
			EumsikGakChae.Sliced = true;
			// Assigned after the object has been created and validated, so the validity check and
			// bounds computation above run with whatever objectTransform the new instance held
			// before.
			EumsikGakChae.objectTransform = Matrix4x4.TRS(new Vector3(0, 0.015f, 0),
				Quaternion.Euler(0, 90, 0),
				Vector3.one);
		}
		// Set on both sides of the cut.
		EumsikGakChae.isPiece = true;
	}

	/// <summary>
	/// Puts the piece in tableFood or toolFood depending on whether JuingongViewJojulja exists, and
	/// always in activeFood. It then instantiates the plate-food prefab from JubangTableController,
	/// initialises it with the spot and a factor of 0.6, and attaches it to the spot's JpFoods
	/// list, which is created on first use.
	/// </summary>
	internal void CreateFoodFromSlice(JubangPlateSpot jpSpot,
	                                   bool staticFood, 
		EumsikGakChae instance,
	                                   Vector3 position,
	                                   Quaternion quaternion,
	                                   Vector3 scale,
	                                   MTouch touch,
	                                   bool fromKnownPosition = false,
	                                   int layer = 0)
	{
		if (Singleton<JuingongViewJojulja>.Instance != null)
		{
			
			tableFood.Add(instance);
		}
		else
		{
			toolFood.Add(instance);
		}
		activeFood.Add(instance);
		
		JubangPlateFood plateFood = GameObject.Instantiate(Singleton<JubangTableController>.Instance.JpFoodPrefab).GetComponent<JubangPlateFood>();
		plateFood.Init(instance, jpSpot, 0.6f, true);
		// The parent is set first and the world position and rotation afterwards, so the given
		// world pose holds whatever the spot's own transform is.
		plateFood.transform.parent = jpSpot.transform;
		plateFood.transform.position = position;
		plateFood.transform.rotation = quaternion;
		if (jpSpot.JpFoods == null)
		{
			jpSpot.JpFoods = new List<JubangPlateFood>();
		}
		jpSpot.JpFoods.Add(plateFood);
	}
	
	/// <summary>
	/// Builds a single cutting plane in the food's local space. Its normal is the XY perpendicular
	/// of the start-to-end stroke, and it passes through the local origin. Example: local start (0,
	/// 0) and end (1, 1) give slope (1, 1, 0) and normal (0.707, -0.707, 0). When the plane leaves
	/// fewer than two non-empty halves it returns null and nothing changes; otherwise both halves
	/// become new bodies and the original object is destroyed.
	/// </summary>
	public EumsikSsulgiOut Split(EumsikGakChae fgoInstance, Vector3 start, Vector3 cent, Vector3 end)
	{
		// 출력물이 없으면 null
		EumsikSsulgiOut foodSliceOutput = new EumsikSsulgiOut(fgoInstance);
		
		// Pieces are posed through their root instance's object, so a piece that is not its own
		// root is cut in the root's frame.
		Matrix4x4 prevFoodLocalToWorld = fgoInstance.rootFoodInstance.Object.trans.localToWorldMatrix;
		Matrix4x4 prevRenderTransform = fgoInstance.objectTransform;
		
		
		Matrix4x4 worldToFood = fgoInstance.objectTransform.inverse * fgoInstance.rootFoodInstance.Object.trans.worldToLocalMatrix;
		Vector3 foodStartPosLocal = worldToFood.MultiplyPoint(start);
		Vector3 foodCenPosLocal = worldToFood.MultiplyPoint(cent);
		Vector3 foodEndPosLocal = worldToFood.MultiplyPoint(end);
		
		Vector3 slope = foodEndPosLocal - foodStartPosLocal;
		Vector3 norm = new Vector3(slope.y, -slope.x, 0);
		norm.Normalize();
		
		foodSliceOutput.localSlicePlane = new Plane(norm, Vector3.zero);
		
		
		Plane[] localPlanes = new Plane[]{foodSliceOutput.localSlicePlane};
		
		IList<Hull> newHulls;
		CreateNewHulls(ref foodSliceOutput, localPlanes, out newHulls);
		
		
		// 새로 떨어져나온 게 없으면 null
		if (newHulls.Count == 0)
			return null;
		
		// 새로 떨어져나온 게 없으면 null
		if (newHulls.Count == 1)
			return null;
		
		Mesh slicedMesh = newHulls[0].GetMesh();
		Mesh remainedMesh = newHulls[1].GetMesh();
		
		
		EumsikGakChae remainedInstance = null;
		EumsikGakChae sliceInstance = null;
		CompleteSide(slicedMesh, remainedInstance, fgoInstance, prevFoodLocalToWorld, prevRenderTransform);
		CompleteSide(remainedMesh, sliceInstance, fgoInstance, prevFoodLocalToWorld, prevRenderTransform);
		
		// The original is destroyed only after both halves exist; the matrices they need were read
		// before either was created.
		DestroyFoodGameObject(fgoInstance.Object);
		
		return foodSliceOutput;
	}
	
	/// <summary>
	/// Starts with the whole display mesh as one hull. For each plane it takes the front hull as
	/// many times as there were hulls before that plane, splits it, and appends the non-empty
	/// halves at the back, so halves made by a plane are not cut again by the same plane. N planes
	/// can give up to 2^N hulls, and a plane that misses the mesh leaves the count unchanged.
	/// </summary>
	void CreateNewHulls(ref EumsikSsulgiOut foodSlicetOutput, Plane[] localPlanes, out IList<Hull> newHulls)
	{
		EumsikGakChae oldFoodInstance = foodSlicetOutput.oldFoodInstance;
		Mesh newMesh = oldFoodInstance.DisplayMesh;
		
		Hull hull = new Hull(newMesh);
		newHulls = new List<Hull>();
		newHulls.Add(hull);
		
		foreach (Plane plane in localPlanes)
		{
			int top = newHulls.Count;
			
			for (int i = 0; i < top; i++)
			{
				Hull hull1 = newHulls[0];
				Hull outHull1, outHull2;
				// A Unity Plane satisfies dot(normal, p) + distance = 0, so normal × -distance is
				// a point on it; Split passes distance 0, which makes that point the origin.
				hull1.Split(plane.normal * -plane.distance, plane.normal, true, out outHull1, out outHull2);
				newHulls.Remove(hull1);
				
				if (!outHull1.IsEmpty)
				{
					newHulls.Add(outHull1);
				}
				if (!outHull2.IsEmpty)
				{
					newHulls.Add(outHull2);
				}
			}
		}
	}
	
	/// <summary>
	/// Same recentring and placement as CompleteSideSlice, but the result is always a free body
	/// (quickInit true, layer 13) that becomes its own root.
	/// </summary>
	void CompleteSide(Mesh mesh,
	                       EumsikGakChae EumsikGakChae,
	                       EumsikGakChae originFoodInstance,
	                       Matrix4x4 prevFoodLocalToWorld,
	                       Matrix4x4 prevRenderTransform)
	{
		if (EumsikGakChae == null)
			EumsikGakChae = new EumsikGakChae(originFoodInstance.OriginBlueprint, originFoodInstance.OriginInstanceID, false);
		
		EumsikGakChae.CopyCookingState(originFoodInstance);
		
		//--- mesh 버텍스를 모두 허공에 떠있게끔 위치 조정
		Vector3[] verts = mesh.vertices;
		float meshCenterX = mesh.bounds.center.x;
		float meshCenterY = mesh.bounds.center.y;
		
		Vector2[] texCoords = ConstructHullTriangleFromMesh(mesh);
		float area = ConstructHullAreaFromMesh(mesh);
		
		for (int i = 0; i < verts.Length; i++)
		{
			verts[i].x -= meshCenterX;
			verts[i].y -= meshCenterY;
		}
		
		for (int i = 0; i < texCoords.Length; i++)
		{
			texCoords[i].x -= meshCenterX;
			texCoords[i].y -= meshCenterY;
		}
		
		mesh.vertices = verts;
		mesh.RecalculateBounds();
		EumsikGakChae.HullTriangles = texCoords;
		EumsikGakChae.HullArea = area;
		EumsikGakChae.DisplayMesh = mesh;
		
		Matrix4x4 renderMat = prevFoodLocalToWorld * prevRenderTransform;
		Vector3 renderPosition = (Vector3) renderMat.GetColumn(3);
		Vector3 translate = renderMat.MultiplyVector(new Vector3(meshCenterX, meshCenterY));
		renderPosition.x += translate.x;
		renderPosition.y += translate.y;
		
		Quaternion rot = Quaternion.LookRotation(renderMat.GetColumn(2), renderMat.GetColumn(1));
		
		CreateFoodFromBody(EumsikGakChae, renderPosition, rot, Vector3.one, true, 13);
		EumsikGakChae.rootFoodInstance = EumsikGakChae;
		EumsikGakChae.rootFoodInstance.RootComputeAABB();
		EumsikGakChae.rootFoodInstance.Object.CheckValidObject();
		EumsikGakChae.Sliced = true;
		
		// AddForce wakes a sleeping rigidbody, and a force of 1E-12 leaves its motion practically
		// unchanged.
		EumsikGakChae.Object.trans.GetComponent<Rigidbody>().AddForce(1E-12f, 1E-12f, 0);
		
	}
	
	#region sibal
	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public List<EumsikGakChae> GetActiveFood()
	{
		
		return activeFood;
	}
	/// <summary>
	/// Flattens the triangles of submesh 0 into one XY point per index, dropping Z; a mesh with two
	/// triangles (6 indices) gives 6 points, three per triangle in index order.
	/// </summary>
	public Vector2[] ConstructHullTriangleFromMesh(Mesh hull)
	{
		int[] indices = hull.GetIndices(0);
		Vector3[] verts = hull.vertices;
		
		Vector2[] uvs = new Vector2[indices.Length];
		for (int i = 0; i < indices.Length; i++)
		{
			if (i % 3 == 0)
			{
				Vector3 a = verts[indices[i]];
				Vector3 b = verts[indices[i + 1]];
				Vector3 c = verts[indices[i + 2]];
			}
			Vector3 vtx = verts[indices[i]];
			uvs[i] = vtx;
		}
		
		return uvs;
	}
	/// <summary>
	/// Sums the triangle areas in XY with the shoelace formula, taking the absolute value so
	/// winding does not matter. Example: (0,0), (1,0), (0,1) give |0·(0−1) + 1·(1−0) + 0·(0−0)| ×
	/// 0.5 = 0.5. The index count must be a multiple of three, or reading i + 1 and i + 2 runs past
	/// the array.
	/// </summary>
	public float ConstructHullAreaFromMesh(Mesh hull)
	{
		int[] indices = hull.GetIndices(0);
		Vector3[] verts = hull.vertices;
		
		float area = 0;
		for (int i = 0; i < indices.Length; i++)
		{
			if (i % 3 == 0)
			{
				Vector3 a = verts[indices[i]];
				Vector3 b = verts[indices[i + 1]];
				Vector3 c = verts[indices[i + 2]];
				
				area += Mathf.Abs(a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y)) * 0.5f;
			}
		}
		
		return area;
	}
	#endregion
	/// <summary>
	/// The coroutine runs on this component, so deactivating or destroying this object stops the
	/// egg sequence partway through.
	/// </summary>
	public void DoGenerateEgg(EumsikGakChae curEgg, Vector3 curPos)
    {
        StartCoroutine(GenerateEggHurai(curEgg,curPos));
    }
	
	/// <summary>
	/// Non-quick-init variant used for the draggable side of Slice; its list choice matches
	/// CreateFoodFromBody.
	/// </summary>
	internal void CreateFoodFromBodySlice(EumsikGakChae instance, 
	                                   Vector3 position, 
	                                   Quaternion quaternion, 
	                                   Vector3 scale,
	                                   bool fromKnownPosition = false,
	                                   int layer = 0)
	{
		if (Singleton<JuingongViewJojulja>.Instance != null)
		{
			tableFood.Add(instance);
		}
		else
		{
			toolFood.Add(instance);
		}
		activeFood.Add(instance);
		
		InstanceFoodObjectWithBody(instance, position, quaternion, scale, false, fromKnownPosition, layer);
	}
	
	/// <summary>
	/// Quick-init variant used by CompleteSide for both halves of Split.
	/// </summary>
	internal void CreateFoodFromBody(EumsikGakChae instance, 
	                                   Vector3 position, 
	                                   Quaternion quaternion, 
	                                   Vector3 scale,
	                                   bool fromKnownPosition = false,
	                                   int layer = 0)
	{
		
		if (Singleton<JuingongViewJojulja>.Instance != null)
		{
			tableFood.Add(instance);
		}
		else
		{
			toolFood.Add(instance);
		}
		activeFood.Add(instance);
		InstanceFoodObjectWithBody(instance, position, quaternion, scale, true, fromKnownPosition, layer);
	}

	/// <summary>
	/// The rotation is rebuilt from its Z Euler angle alone via Maegae3.New, so any X and Y tilt is
	/// discarded. The object is flagged as tool-dragged before Init, and its local scale and
	/// collider come from the blueprint's ColMeshSCale and HullMesh. Unlike InstanceFoodObject, it
	/// does not set result.Instance before Init and raises no spawn event.
	/// </summary>
	void InstanceFoodObjectWithBody(EumsikGakChae instance,
	                                     Vector3 position,
	                                     Quaternion quaternion,
	                                     Vector3 scale,
	                                     bool quickInit,
	                                     bool fromKnownPosition = false,
	                                     int layer = 0)
	{
		quaternion = Quaternion.Euler(Maegae3.New(Vector2.zero, quaternion.eulerAngles.z));
		GameObject foodObject = GameObject.Instantiate(FoodPrefab, position, quaternion);
		foodObject.transform.localScale = scale; 
		EumsikMulchae result = foodObject.GetComponent<EumsikMulchae>();
		result.GetComponent<EumsikKkulGi>().isToolFoodDraging = true;
		instance.Object = result;
		
		MeshCollider col = foodObject.transform.GetComponent<MeshCollider>();
		Mesh slicedMesh = instance.OriginBlueprint.HullMesh;
		float size = instance.OriginBlueprint.ColMeshSCale;
		foodObject.transform.localScale = new Vector3(size, size, size);
		col.sharedMesh = slicedMesh;
		
		Vector3 foodScale = Vector3.one * (OnComputeFoodSpawnScale == null ? 1 : OnComputeFoodSpawnScale(instance));
		result.Init(instance, foodScale, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);
	}


    //알생성 애니메이션 후 다시 초기화
    IEnumerator GenerateEggHurai(EumsikGakChae curEgg, Vector3 curPos)
    {
        // The old egg is unregistered and destroyed before the replacement is created.
        Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(curEgg.Object);
        GameObject eggObj = Instantiate(eggPrefab);
        eggObj.transform.position = new Vector3(curPos.x, Singleton<GiguJojulja>.Instance.spawnPos.position.y, curPos.z);
        eggObj.GetComponent<Animation>().Play("OpenEgg");

        EumsikGakChae huraiEgg = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(huraiEggInstance);
        // A newly constructed MTouch is handed to the new food's drag component, and the touch is
        // released again one frame later.
        MTouch trickTouch = new MTouch();
        // Spawns 0.15 below GiguJojulja's spawn point on layer 10, so this sequence needs that
        // singleton.
        Singleton<EumsikJojulja>.Instance.CreateFood(huraiEgg, trickTouch, Singleton<GiguJojulja>.Instance.spawnPos.position + new Vector3(0, -0.15f, 0), Quaternion.Euler(0, 0, 0), false, false, 10);

        yield return new WaitForEndOfFrame();
        huraiEgg.Object.drag.ReleaseTouch(false);

        // Ten steps 0.15 s apart (about 1.5 s) set the render scale to 0.3 + 0.7 × counter / 10:
        // 0.3 on the first step and 0.93 on the last, since counter reaches 10 only after the
        // final assignment.
        int counter = 0;
        while (counter < 10)
        {
            huraiEgg.Object.customRenderScale = Mathf.Lerp(0.3f, 1f, counter / 10.0f);
            counter++;
            yield return new WaitForSeconds(0.15f);
        }
        yield return null;
    }
}
