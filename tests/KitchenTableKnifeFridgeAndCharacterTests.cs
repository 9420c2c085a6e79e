/*
 * Builds a kitchen or restaurant scene by hand and drives table food, the knife, the fridge and
 * the character with Host touch frames. World must run first: it resets Host, sends stderr into
 * err and rewrites the static cam, ej, food and judy that every helper reads. Spawn makes table
 * food through EumsikJojulja's own methods by reflection. Knife and Fridge build their machines on
 * top of a World scene. Finger, Drag, Swipe and Feed project world points through cam to screen
 * touches. Dispose restores stderr and fails the test if err holds any text.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SceneLoader.SceneList;
using static UnityEngine.TouchPhase;

// Table food, knife, fridge, character feeding, a kitchen plate's liquid drunk in the restaurant.
// The view camera looks along -x (screen right is +z): table food lies in the plane x = -1.2, the fridge shelves at x = -0.95.
public class KitchenTableKnifeFridgeAndCharacterTests : IDisposable
{
	/// <summary>
	/// The process's error writer, kept so Dispose can put it back after World swaps in err.
	/// </summary>
	static readonly TextWriter stderr = Console.Error;
	/// <summary>
	/// A fresh writer for each World call.
	/// </summary>
	static StringWriter err;
	static Camera cam;
	static EumsikJojulja ej;
	static EumsikBoksa food;
	static JuingongJojulja judy;
	/// <summary>
	/// A -90° yaw about y, used for the camera and given to table food and fridge slots so they
	/// face it.
	/// </summary>
	static readonly Quaternion side = Quaternion.Euler(0f, -90f, 0f);
	/// <summary>
	/// The lip boxes are centred here, 0.05 further from the camera than the table food plane, so
	/// food carried to this point is over the mouth.
	/// </summary>
	static readonly Vector3 mouth = V(-1.25, 0.62, 0);

	// The stand-in logs what a frame throws; a test's path must throw nothing.
	public void Dispose()
	{
		Console.SetError(stderr);
		Assert.Equal("", err.ToString());
	}

	// Gives a component's empty clip, sound and threshold fields what a scene would.
	static T Fill<T>(T c)
	{
		// Only public fields that are still null are set, and each field's type decides the value.
		// An AnimationClip is named after the field and lasts 0.5 s. A SoriHyogwa gets a 1 s clip
		// named after the field. A ParticleEffect comes from a new prefab, and a
		// JuingongEumsikPyungga is created new. Fields of other types stay null.
		foreach (FieldInfo f in typeof(T).GetFields())
			if (f.GetValue(c) == null)
			{
				if (f.FieldType == typeof(AnimationClip)) f.SetValue(c, new AnimationClip { name = f.Name, length = 0.5f });
				else if (f.FieldType == typeof(SoriHyogwa)) f.SetValue(c, new SoriHyogwa { Clip = new AudioClip { name = f.Name, length = 1f } });
				else if (f.FieldType == typeof(ParticleEffect)) f.SetValue(c, Prefab(typeof(ParticleSystem), typeof(ParticleEffect)).GetComponent<ParticleEffect>());
				else if (f.FieldType == typeof(JuingongEumsikPyungga)) f.SetValue(c, new JuingongEumsikPyungga());
			}
		return c;
	}

	static GameObject Prefab(params Type[] comps)
	{
		// The object is named after the first type, so comps must hold at least one.
		var go = new GameObject(comps[0].Name);
		foreach (Type t in comps)
			go.AddComponent(t);
		Host.MakePrefab(go);
		return go;
	}

	// The game's internal calls, as its spawners make them.
	static object Call(object o, string name, params object[] args)
	{
		// GetMethod matches by name alone, so an overloaded name throws AmbiguousMatchException
		// and a missing name gives null, which fails at Invoke.
		return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
	}

	static Vector3 V(double x, double y, double z)
	{
		return new Vector3((float)x, (float)y, (float)z);
	}

	static void Near(Vector3 e, Vector3 a, float tol = 0.002f)
	{
		// Passes when the distance is below tol, 0.002 world units by default.
		Assert.True((e - a).magnitude < tol, "expected " + e + ", got " + a);
	}

	static Mesh Quad(float h)
	{
		var m = new Mesh();
		// A square of side 2h in the local xy plane, built from triangles 0-1-2 and 0-2-3;
		// Quad(0.04f) is 0.08 across.
		m.vertices = new[] { V(-h, -h, 0), V(-h, h, 0), V(h, h, 0), V(h, -h, 0) };
		m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		return m;
	}

	static Collider Box(Vector3 pos, Vector3 size, Transform parent = null)
	{
		var go = new GameObject("box");
		// Parenting comes before the position is set, so pos is a world position either way.
		go.transform.parent = parent;
		go.transform.position = pos;
		BoxCollider b = go.AddComponent<BoxCollider>();
		b.size = size;
		return b;
	}

	// A GUI object as an inactive scene object holds it.
	static GameObject Off<T>() where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		// The object is deactivated before AddComponent, so the component's Awake waits until
		// activation.
		go.SetActive(false);
		go.AddComponent<T>();
		return go;
	}

	// The kitchen or the restaurant, with the character view always loaded under it.
	static void World(SceneLoader.SceneList scene)
	{
		Host.Reset();
		Console.SetError(err = new StringWriter());
		// The static greeting flag is cleared before judy is created.
		JuingongJojulja.DoGreetingAnimation = false;
		var sys = new GameObject("sys");
		sys.AddComponent<TouchSystem>();
		sys.AddComponent<SceneLoader>().currentScene = scene;
		sys.AddComponent<SoriJojulja>();
		Fill(sys.AddComponent<PicaSoriJungsim>());
		Fill(sys.AddComponent<ParticleHub>());
		sys.AddComponent<GuiJojulja>().enabled = false;
		sys.AddComponent<SunbanJojulja>().enabled = false;
		var camGo = new GameObject("cam") { tag = "MainCamera" };
		// At x = -0.15 and facing -x, the camera sees table food at x = -1.2 from about 1.05 away.
		camGo.transform.position = V(-0.15, 0.5, 0);
		camGo.transform.rotation = side;
		cam = camGo.AddComponent<Camera>();
		camGo.AddComponent<GameCamera>();
		camGo.AddComponent<SunbanCamera>();
		// The inner and outer lip boxes share the mouth centre; the inner is 0.08 square and the
		// outer 0.2.
		Collider inner = Box(mouth, V(0.01, 0.08, 0.08));
		var lip = inner.gameObject.AddComponent<JuingongLip>();
		lip.InnerCollider = inner;
		lip.OuterCollider = Box(mouth, V(0.01, 0.2, 0.2));
		var head = new GameObject("head");
		var noon = head.AddComponent<JuingongNoonJojulja>();
		noon.HeadBone = noon.Mouth = head.transform;
		noon.Eyes = new Transform[0];
		var view = head.AddComponent<JuingongViewJojulja>();
		view.plateHolderA = new GameObject("plateA").transform;
		view.plateHolderCenter = new GameObject("plateC").transform;
		var j = new GameObject("judy");
		j.AddComponent<Animation>();
		judy = Fill(j.AddComponent<JuingongJojulja>());
		GameObject foodPrefab = Prefab(typeof(EumsikMulchae), typeof(EumsikKkulGi), typeof(MeshCollider), typeof(Rigidbody));
		// Kinematic, so spawned food stays where it is placed instead of falling under gravity.
		foodPrefab.GetComponent<Rigidbody>().isKinematic = true;
		var e = new GameObject("foods");
		// The controller is set up while inactive, so activation already sees its prefab,
		// materials, FridgeFoodScale and BaseFingerSize.
		e.SetActive(false);
		ej = e.AddComponent<EumsikJojulja>();
		ej.FoodPrefab = foodPrefab;
		ej.FoodFrontMaterial = new Material(Shader.Find("Food/Front"));
		ej.Liquid = ej.MixtureMaterial = new Material(Shader.Find("Food/Liquid"));
		ej.FridgeFoodScale = 1f;
		ej.BaseFingerSize = 0.02f;
		e.SetActive(true);
		food = new GameObject("bp").AddComponent<EumsikBoksa>();
		food.DisplayMesh = food.HullMesh = Quad(0.04f);
		// One frame lets the new components start before any test step.
		Host.RunFrames(1);
	}

	static EumsikMulchae Spawn(Vector3 pos, Quaternion rot)
	{
		// CreateFoodInstance makes an EumsikGakChae from the shared blueprint, and CreateFood
		// gives it a game object at pos and rot. A frame passes before f.Object is returned.
		var f = (EumsikGakChae)Call(ej, "CreateFoodInstance", food);
		Call(ej, "CreateFood", f, null, pos, rot, false, false, 0);
		Host.RunFrames(1);
		return f.Object;
	}

	static bool Sounding(SoriHyogwa fx)
	{
		// Clips are compared by reference; because Fill gives each effect its own clip, the
		// effects can be told apart.
		foreach (AudioSource s in Object.FindObjectOfType<SoriJojulja>().GetComponents<AudioSource>())
			if (s.isPlaying && s.clip == fx.Clip)
				return true;
		return false;
	}

	static void Finger(Vector3 world, TouchPhase phase, int frames = 1)
	{
		// Touch 0 goes to the camera's projection of the world point for the given number of
		// frames. Only an Ended phase clears the touches afterwards, so other phases leave the
		// finger down for the next call.
		Host.SetTouches(Host.Touch(0, cam.WorldToScreenPoint(world), phase));
		Host.RunFrames(frames);
		if (phase == Ended)
			Host.SetTouches();
	}

	static void Drag(Vector3 from, Vector3 to, float hold = 0f)
	{
		Finger(from, Began);
		// hold is in seconds at 60 frames each, so 0.3 gives 18 stationary frames and 0 gives
		// none.
		Finger(from, Stationary, (int)(hold * 60f));
		// Ten Moved steps at each tenth of the path, then 20 stationary frames at the target
		// before release.
		for (int i = 1; i <= 10; i++)
			Finger(Vector3.Lerp(from, to, i / 10f), Moved);
		Finger(to, Stationary, 20);
		Finger(to, Ended);
	}

	[Fact]
	public void TableFoodIsPickedCarriedDroppedAndRemoved()
	{
		World(JuBang);
		EumsikMulchae a = Spawn(V(-1.2, 0.45, -0.2), side), b = Spawn(V(-1.2, 0.45, -0.32), side);
		Assert.Equal(new[] { a.Instance, b.Instance }, ej.tableFood);
		Assert.True(a.Instance.frontMaterial.renderQueue < b.Instance.frontMaterial.renderQueue);
		Assert.Same(a.Instance, a.FindFoodInstanceForColliderIncludeTrash(a.GetComponent<Collider>()));
		Drag(V(-1.2, 0.45, -0.15), V(-1.2, 0.38, -0.1));	// pressed just off the edge, within the finger
		// The x part is zeroed in both vectors, so only height and screen-right position are
		// compared, within 0.01.
		Near(V(0, 0.38, -0.1), Vector3.Scale(a.transform.position, V(0, 1, 1)), 0.01f);
		Near(V(-1.2, 0.45, -0.32), b.transform.position);
		Assert.True(a.drag.isDragging);
		Assert.False(a.GetComponent<Rigidbody>().isKinematic);
		// Removal goes through the controller's own path; after a frame, Unity's == reports the
		// destroyed object as null.
		Call(ej, "DestroyFoodGameObject", a);
		Host.RunFrames(1);
		Assert.True(a == null);
		Assert.Equal(new[] { b.Instance }, ej.tableFood);
		Assert.Equal(new[] { b.Instance }, ej.activeFood);
		Vector2 at = cam.WorldToScreenPoint(b.transform.position);
		Finger(b.transform.position, Began);
		// Touch 1 begins one pixel from held touch 0. Nothing is asserted afterwards, so the check
		// is that err stays empty.
		Host.SetTouches(Host.Touch(0, at, Stationary), Host.Touch(1, at + Vector2.one, Began));	// a second finger on the held food
		Host.RunFrames(1);
		Host.SetTouches();
	}

	// The knife tool over the kitchen: its camera pose looks along +z at the cutting board.
	static CalJojulja Knife()
	{
		var t = new GameObject("tool");
		t.SetActive(false);
		var g = t.AddComponent<GiguJojulja>();
		g.targetCam = new GameObject("toolCam").transform;
		// The chained assignment moves the main camera and targetCam together to (0, 0.5, -3).
		g.targetCam.position = cam.transform.position = V(0, 0.5, -3);
		g.targetCam.gameObject.AddComponent<Camera>().enabled = false;
		g.tool = g.spawnPos = t.transform;
		g.toolRadius = 2f;
		g.GroundDepth = 3f;
		g.foodScale = 1f;
		t.SetActive(true);
		new GameObject("loader").AddComponent<GiguLoader>().enabled = false;
		// The tray collider is a 0.1 box placed far from every point touched here.
		Object.FindObjectOfType<SunbanJojulja>().TrayCollider = Box(V(5, 5, 5), V(0.1, 0.1, 0.1));
		var knife = new GameObject("knife").AddComponent<CalJojulja>();
		knife.limitParticle = knife.gameObject.AddComponent<ParticleSystem>();
		Host.RunFrames(1);
		return knife;
	}

	static void Swipe(float y)
	{
		// A stroke from x -0.4 to 0.4 at height y in the plane z = 0, 3 in front of the knife
		// camera.
		Finger(V(-0.4, y, 0), Began);
		Finger(V(0, y, 0), Moved);
		Finger(V(0.4, y, 0), Moved);
		Finger(V(0.4, y, 0), Ended);
	}

	[Fact]
	public void KnifeSwipeSplitsTheFoodAlongTheStroke()
	{
		World(JuBang);
		Knife();
		// A 0.2 square, so food spawned at y 0.5 spans y 0.4 to 0.6.
		food.DisplayMesh = food.HullMesh = Quad(0.1f);
		EumsikMulchae whole = Spawn(V(0, 0.5, 0), Quaternion.identity);
		whole.Instance.Fryed = 0.3f;
		// At y 0.7 the stroke passes above the food, which stays whole.
		Swipe(0.7f);
		Assert.Equal(new[] { whole.Instance }, ej.tableFood);
		ej.FoodPrefab.GetComponent<Rigidbody>().isKinematic = false;	// a dynamic body takes the cut's force at once
		// At y 0.5 the stroke splits the food into halves centred at y 0.45 and 0.55. Each half is
		// 0.2 wide and 0.1 tall and keeps Fryed 0.3.
		Swipe(0.5f);
		Assert.True(whole == null);
		Assert.Equal(2, ej.tableFood.Count);
		EumsikGakChae hi = ej.tableFood[0], lo = ej.tableFood[1];
		// The asserts do not rely on list order, so the halves are sorted by height.
		if (hi.Object.transform.position.y < lo.Object.transform.position.y) { var x = hi; hi = lo; lo = x; }
		Near(V(0, 0.45, 0), lo.Object.transform.position);
		Near(V(0, 0.55, 0), hi.Object.transform.position);
		Host.RunFrames(3);
		Assert.True(Object.FindObjectOfType<ParticleHub>().domaCutparticle.GetComponent<ParticleSystem>().isPlaying);
		foreach (EumsikGakChae p in ej.tableFood)
		{
			Assert.InRange(p.Object.transform.position.x, -0.01f, 0.01f);
			Assert.Equal(0.3f, p.Fryed);
			Assert.Equal(0.1f, p.DisplayMesh.bounds.size.y, 3);
			Assert.Equal(0.2f, p.DisplayMesh.bounds.size.x, 3);
		}
		// This food at y 0.2 is carried after a missed stroke at 0.7 and must stay whole, making
		// three table foods.
		EumsikMulchae carried = Spawn(V(0, 0.2, 0), Quaternion.identity);
		Swipe(0.7f);
		Drag(carried.transform.position, V(0.5, 0.2, 0));	// food carried after a miss is not cut
		Assert.Equal(3, ej.tableFood.Count);
	}

	// The fridge 0.8 in front of the camera, its shelf slots A and B and a locked extra slot C, and the bottom bar over B.
	static NangJangJojulja Fridge(out NangjangEumsikSpawner[] slots)
	{
		var gui = Object.FindObjectOfType<GuiJojulja>();
		gui.shop = Off<Transform>();
		gui.shopButton = Off<ShopButton>();
		gui.heartButton = Off<HeartButton>();
		gui.recipeButton = Off<RecipeUI>();
		gui.getNewItem = Off<Transform>();
		gui.need20heart = Off<Transform>();
		var f = new GameObject("fridge");
		f.SetActive(false);
		f.transform.position = V(-0.95, 0.5, 0);
		var n = f.AddComponent<NangJangJojulja>();
		// Opened, the fridge sits 0.3 lower in z than closed, which the test checks.
		n.SlideOutDist = -0.3f;
		n.FridgeBody = new GameObject("body");
		// col, FridgeArea and FridgeOpenArea are one box, centred 0.15 toward +z of the fridge.
		n.col = n.FridgeArea = n.FridgeOpenArea = Box(V(-0.95, 0.5, 0.15), V(0.01, 0.3, 0.3), f.transform);
		n.PlayAdsButton = Prefab(typeof(PlayAdsButton));
		n.FridgeFoodPrefab = Prefab(typeof(BoxCollider), typeof(NangjangEumsik), typeof(NangjangDragable));
		n.FoodSpawnerRoot = new GameObject("shelf");
		n.FoodSpawnerRoot.transform.parent = f.transform;
		var small = new GameObject("bp2").AddComponent<EumsikBoksa>();
		small.DisplayMesh = Quad(0.02f);
		slots = new NangjangEumsikSpawner[3];
		// Slot offsets: A upper, B 0.12 below A, and C level with A but 0.12 further toward +z.
		Vector3[] at = { V(0, 0.06, 0.08), V(0, -0.06, 0.08), V(0, 0.06, 0.2) };
		for (int i = 0; i < 3; i++)
		{
			var s = new GameObject("slot" + i);
			s.transform.parent = n.FoodSpawnerRoot.transform;
			s.transform.position = f.transform.position + at[i];
			s.transform.rotation = side;
			slots[i] = s.AddComponent<NangjangEumsikSpawner>();
			slots[i].EumsikBoksa = small;
		}
		// Only slot C is marked extra, and the test expects only C to get a play button.
		slots[2].isExFood = true;
		slots[2].ExFoodNum = 1;
		f.SetActive(true);
		new GameObject("bar").AddComponent<NangjangBottomBar>().SmallCollider = Box(V(-0.9, 0.38, 0.023), V(0.01, 0.03, 0.06));
		Host.RunFrames(2);
		return n;
	}

	static NangjangEumsik Item(NangjangEumsikSpawner s)
	{
		return s.GetComponentInChildren<NangjangEumsik>();
	}

	[Fact]
	public void FridgeOpensAndItsFoodGoesToTheTable()
	{
		World(JuBang);
		NangJangJojulja fridge = Fridge(out NangjangEumsikSpawner[] slots);
		float closedZ = fridge.transform.position.z;
		Assert.True(slots[2].playBtn != null && slots[0].playBtn == null && slots[1].playBtn == null);
		Assert.Equal(-0.92f, slots[2].playBtn.transform.position.x, 3);
		// A press 0.03 toward +z from the closed fridge, dragged to z -0.05, slides the fridge
		// open.
		Drag(V(-0.95, 0.45, closedZ + 0.03), V(-0.95, 0.45, -0.05));
		Host.RunSeconds(0.5f);
		Assert.False(fridge.IsClosed);
		Assert.Equal(closedZ - 0.3f, fridge.transform.position.z, 3);
		NangjangEumsik a = Item(slots[0]);
		Vector3 slot = a.transform.position;
		Drag(slot, slot + V(0, -0.02, 0.05), 0.3f);	// released on the shelf
		Assert.NotEqual(slot, a.transform.position);
		// Half a second after release on the shelf, the item is back in its slot.
		Host.RunSeconds(0.5f);
		Near(slot, a.transform.position);
		Drag(slot, V(-0.95, 0.45, -0.2), 0.3f);	// released over the table
		Host.RunFrames(1);
		Assert.True(a == null && Item(slots[0]) == null);
		Assert.Equal(new[] { a.GetFoodInstance() }, ej.tableFood);
		NangjangEumsik b = Item(slots[1]);
		Vector3 bAt = b.transform.position;
		Drag(bAt, bAt + V(0, 0, -0.1), 0.3f);	// the bottom bar swallows the press
		Near(bAt, b.transform.position);
		// A tap on slot C's item closes the fridge and, with fewer than 20 hearts, shows
		// need20heart.
		Finger(Item(slots[2]).transform.position, Began);	// the locked item offers its unlock
		Finger(Item(slots[2]).transform.position, Ended);
		Assert.True(fridge.IsClosed);
		Assert.True(LocalDataController.Instance.GetHeartNum() < 20 && Object.FindObjectOfType<GuiJojulja>().need20heart.activeSelf);
		// After 1.5 s the fridge is back at closedZ, slot A holds a new item and slot B still
		// holds b.
		Host.RunSeconds(1.5f);
		Assert.Equal(closedZ, fridge.transform.position.z, 2);
		Assert.NotNull(Item(slots[0]));
		Assert.Same(b, Item(slots[1]));
	}

	// Carries a table food from the table over the mouth, holds it there and lets go.
	static void Feed(EumsikMulchae f, bool refused = false)
	{
		// The finger stays on the mouth for ten Moved frames. Then the state, the clip and the
		// sound are checked before release; refused switches the clip and sound to the ignore
		// ones.
		Finger(f.transform.position, Began);
		Finger(mouth, Moved, 10);
		Assert.Equal(JuingongSangtae.GAPEING, judy.state);
		Assert.True(judy.anim.IsPlaying(refused ? "IgnoreFoodInClip" : "OpenMouthClip") && Sounding(refused ? judy.IgnoreFoodEffect : judy.GapingEffect));
		Finger(mouth, Ended);
	}

	[Fact]
	public void CharacterEatsFoodAndReactsToHowItIsCooked()
	{
		World(Sikdang);
		EumsikMulchae done = Spawn(V(-1.2, 0.45, -0.2), side), hot = Spawn(V(-1.2, 0.45, -0.3), side);
		// Fryed at exactly the threshold brings the love reaction, and Hot 11 on the second food
		// brings the hot sauce reaction.
		done.Instance.Fryed = ej.FryedThreshold;
		hot.Instance.Hot = 11f;
		Feed(done);
		Host.RunFrames(1);
		Assert.True(done == null);
		Assert.Equal(new[] { hot.Instance }, ej.tableFood);
		Assert.True(judy.anim.IsPlaying("ChewingMedium") && Sounding(judy.ChewMediumEffect));
		// ChewingMedium runs first; 0.5 s later judy is reacting, and 0.6 s after that she is idle
		// again.
		Host.RunSeconds(0.5f);
		Assert.Equal(JuingongSangtae.REACTING, judy.state);
		Assert.True(judy.anim.IsPlaying("LoveFoodClip") && Sounding(judy.LoveFoodEffect));
		Host.RunSeconds(0.6f);
		Assert.Equal(JuingongSangtae.IDLE, judy.state);
		Feed(hot);
		Host.RunSeconds(0.6f);
		Assert.True(hot == null && judy.anim.IsPlaying("HotSauceFoodClip") && Sounding(judy.HotSauceFoodEffect));
		Assert.Equal(0, LocalDataController.Instance.GetHeartNum());
	}

	[Fact]
	public void APlateLiquidLongPressedBecomesTheRestaurantLiquidAndIsDrunk()
	{
		World(Sikdang);
		var view = Object.FindObjectOfType<JuingongViewJojulja>();
		// The prefab that a long-pressed plate liquid turns into.
		view.liquid = Prefab(typeof(LiquidFoodGameObjectSikdang), typeof(SphereCollider), typeof(LiquidDragSikdang));
		Transform holder = view.plateHolderA;
		holder.position = V(-1.2, 0.4, -0.2);
		// A cup on the plate holder, its spot, and a liquid laid on the spot as the kitchen table does (JubangLiquidFood.Init).
		var cup = new GameObject("cup");
		cup.transform.parent = holder;
		cup.transform.position = holder.position;
		cup.AddComponent<JubangPlateDrag>().isCup = true;
		var spot = cup.AddComponent<JubangPlateSpot>();
		spot.Col = Box(holder.position, V(0.01, 0.06, 0.06), cup.transform);
		var lqGo = new GameObject("cupLiquid");
		lqGo.transform.parent = cup.transform;
		lqGo.AddComponent<MeshFilter>();
		lqGo.AddComponent<BoxCollider>();
		var lq = lqGo.AddComponent<JubangLiquidFood>();
		var instance = new LiquidFoodInstance(Color.red);
		lq.Init(instance, spot);
		spot.JpLiquidFoods.Add(lq);
		Host.RunFrames(1);
		// Ten stationary frames count as a long press. The cup's liquid is destroyed and its
		// instance moves to a LiquidFoodGameObjectSikdang held at the cup.
		Finger(holder.position, Began);
		Finger(holder.position, Stationary, 10);
		var drink = Object.FindObjectOfType<LiquidFoodGameObjectSikdang>();
		Assert.True(lq == null && spot.JpLiquidFoods.Count == 0);
		Assert.Same(instance, drink.Instance);
		Assert.Same(cup.transform, drink.holder);
		// The finger, still down, carries the drink to the mouth; released there, the drink is
		// gone, the instance is off the table and judy is eating.
		Finger(mouth, Moved, 10);
		Assert.Equal(JuingongSangtae.GAPEING, judy.state);
		Finger(mouth, Ended);
		Host.RunFrames(1);
		Assert.True(drink == null && !ej.tableLiquidFood.Contains(instance));
		Assert.Equal(JuingongSangtae.EATING, judy.state);
	}

	[Fact]
	public void Rules_BurntFoodIsRefusedAtTheMouthAndAFullBoardIsNotCut()
	{
		World(Sikdang);
		EumsikMulchae burnt = Spawn(V(-1.2, 0.45, -0.2), side);
		// 2.5 times the threshold is burnt, so Feed expects the refusal and the food stays on the
		// table.
		burnt.Instance.Fryed = 2.5f * ej.FryedThreshold;
		Feed(burnt, true);
		Host.RunSeconds(0.5f);
		Assert.True(burnt != null && ej.tableFood.Contains(burnt.Instance));
		Assert.Equal(JuingongSangtae.IDLE, judy.state);
		Assert.True(judy.anim.IsPlaying("IgnoreFoodOutClip"));
		CalJojulja knife = Knife();
		// Five foods at x -0.6, -0.3, 0, 0.3 and 0.6, plus the burnt one, make six. The swipe cuts
		// none of them and plays the knife's limitParticle.
		for (int i = 0; i < 5; i++)
			Spawn(V(0.3 * i - 0.6, 0.5, 0), Quaternion.identity);
		Swipe(0.5f);
		Assert.Equal(6, ej.tableFood.Count);
		Assert.True(knife.limitParticle.isPlaying);
	}
}
