/*
 * Covers the kitchen trays, the tray items, hearts, the gift box, item unlocking, the grade popup,
 * the parental gate and food spawn bounds. The scenes are built from blank objects by reflection.
 * Gui gives every GameObject field of the hub an inactive placeholder and every generic field a
 * new instance. Tray does the same for a tray's Transform, GameObject and Collider fields. Add
 * sets fields while the object is inactive. World sets the static cam and gui, and Tool sets bp.
 * Every helper that projects points or makes food reads these fields, so each test first rebuilds
 * through World, Gui or Tool. Input is fed through the host's simulated touches by Touch, Tap and
 * Drag.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Side tray, shaker, bottom trays and items, hearts, gift box, unlocking, grade, parental gate, spawn bounds.
public class TraysHeartsAdsAndGradeTests
{
	/// <summary>
	/// cam looks down on the table and is also the tray camera; gui sees the hub's buttons. World
	/// replaces both on every build.
	/// </summary>
	static Camera cam, gui;
	static EumsikBoksa bp;
	/// <summary>
	/// Read through the singletons on each use, so they always refer to the objects of the latest
	/// build.
	/// </summary>
	static EumsikJojulja Foods => Singleton<EumsikJojulja>.Instance;
	static LocalDataController Data => LocalDataController.Instance;

	/// <summary>
	/// box above 0 adds a cube collider of that side length; 0 leaves the object without a
	/// collider.
	/// </summary>
	static GameObject Go(string n, Vector3 p, Transform parent = null, float box = 0f)
	{
		var g = new GameObject(n);
		g.transform.parent = parent;
		g.transform.position = p;
		if (box > 0f) g.AddComponent<BoxCollider>().size = Vector3.one * box;
		return g;
	}

	// Adds T with its object inactive, so that its fields are set before Awake and OnEnable.
	static T Add<T>(GameObject g, Action<T> set = null) where T : Component
	{
		// The previous state is restored rather than forced on. A placeholder made inactive by Gui
		// therefore stays hidden until the test shows it.
		bool a = g.activeSelf;
		g.SetActive(false);
		T c = g.AddComponent<T>();
		set?.Invoke(c);
		g.SetActive(a);
		return c;
	}

	/// <summary>
	/// Every clip is 0.2 s long, so animations started by a tap end within a short run of frames.
	/// </summary>
	static Animation Anim(GameObject g, params string[] clips)
	{
		var a = g.AddComponent<Animation>();
		foreach (string c in clips) a.AddClip(new AnimationClip { length = 0.2f }, c);
		return a;
	}

	static GameObject Rend(GameObject g)
	{
		// Gives the object a renderer, so items can change its material or colour.
		g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		return g;
	}

	static GameObject Prefab(GameObject g)
	{
		Host.MakePrefab(g);
		return g;
	}

	// A GUI collider at a point of the screen given in fractions.
	static Collider Button(float x, float y, Transform parent = null)
	{
		// z 10 is the distance in front of the GUI camera. The 0.3 box makes the hit area.
		return Go("button", gui.ScreenToWorldPoint(new Vector3(x * Screen.width, y * Screen.height, 10f)), parent, 0.3f).GetComponent<Collider>();
	}

	// Touch input, sounds, the game camera looking down on the table (also the tray camera) and the GUI camera.
	static void World()
	{
		Host.Reset();
		new GameObject("touch").AddComponent<TouchSystem>();
		var s = new GameObject("sound");
		s.AddComponent<SoriJojulja>();
		// Every public field of the sound centre gets a fresh instance of its own type, so code
		// that plays a sound finds an object in each.
		Add<PicaSoriJungsim>(s, p => { foreach (var f in typeof(PicaSoriJungsim).GetFields()) f.SetValue(p, Activator.CreateInstance(f.FieldType)); });
		// At height 10 and pitched 90 degrees, the camera looks straight down. A world point (x,
		// 0, z) thus maps directly onto the screen.
		var c = Go("cam", new Vector3(0f, 10f, 0f));
		c.tag = "MainCamera";
		c.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		cam = c.AddComponent<Camera>();
		c.AddComponent<GameCamera>();
		c.AddComponent<SunbanCamera>();
		// The GUI camera sits 100 units off to the side. Buttons placed in front of it never
		// overlap the table seen by cam.
		var g = Go("gui", new Vector3(100f, 0f, -10f));
		gui = g.AddComponent<Camera>();
		gui.nearClipPlane = 0.01f;
		g.AddComponent<GUICamera>();
	}

	// The GUI hub, a blank object for each of its buttons and popups, in the given scene.
	static GuiJojulja Gui(SceneLoader.SceneList scene = SceneLoader.SceneList.Sikdang)
	{
		World();
		// The scene is set before Awake, so the hub reads it when it starts.
		Add<SceneLoader>(new GameObject("scene"), l => l.currentScene = scene);
		new GameObject("admob").AddComponent<AdmobJojulja>();
		new GameObject("ads").AddComponent<UnityAdsJojulja>();
		var fader = Add<FadingJojulja>(new GameObject("fader"), f => f.FadeTransforms = new Transform[0]);
		Add<GiguLoader>(new GameObject("loader"), l => { l.FadingJojulja = fader; l.CharacterViewScene = "view"; });
		return Add<GuiJojulja>(new GameObject("hub"), h =>
		{
			// Each GameObject field gets an inactive object named after the field with one child
			// "icon". Components that use GetChild(0), like the back and tray buttons, find a
			// child. Lists and other generic fields get fresh empty instances.
			foreach (var f in typeof(GuiJojulja).GetFields())
				if (f.FieldType == typeof(GameObject)) { var o = Go(f.Name, Vector3.zero); Go("icon", Vector3.zero, o.transform); o.SetActive(false); f.SetValue(h, o); }
				else if (f.FieldType.IsGenericType) f.SetValue(h, Activator.CreateInstance(f.FieldType));
			h.FadingJojulja = fader;
			// plateDeCoButton is added to the placeholder made above, so this must follow the
			// reflection loop.
			Add<plateDeCoButton>(h.plateDeCoButton, b => b.sprite = b.gameObject.AddComponent<SpriteRenderer>());
		});
	}

	// A kitchen tool: its root, the food manager and a blueprint, the side tray, the mouth, the lock button and the unlock popup.
	static GuiJojulja Tool()
	{
		var hub = Gui(SceneLoader.SceneList.JuBang);
		// The tool's target camera is the game camera itself, so loading it leaves the view
		// looking down on the table.
		Add<GiguJojulja>(new GameObject("tool"), t => { t.targetCam = cam.transform; t.tool = new GameObject("table").transform; t.TrayItemParallelOffsetY = 0.5f; t.GroundDepth = 10f; t.toolRadius = 4f; });
		var food = Prefab(new GameObject("food"));
		food.AddComponent<EumsikMulchae>();
		food.AddComponent<EumsikKkulGi>();
		food.AddComponent<MeshCollider>();
		// A kinematic body is not moved by physics, so food stays where the tests place it.
		food.AddComponent<Rigidbody>().isKinematic = true;
		Add<EumsikJojulja>(new GameObject("foods"), e => { e.FoodPrefab = food; e.FoodFrontMaterial = new Material(Shader.Find("Food")); });
		bp = new GameObject("blueprint").AddComponent<EumsikBoksa>();
		float h = 0.2f;
		// The blueprint is a flat 0.4 by 0.4 square in the xz plane, from -0.2 to 0.2 on each
		// side, made of two triangles. It serves as both the shown mesh and the hull.
		bp.DisplayMesh = bp.HullMesh = new Mesh { vertices = new[] { new Vector3(-h, 0f, -h), new Vector3(h, 0f, -h), new Vector3(h, 0f, h), new Vector3(-h, 0f, h) }, triangles = new[] { 0, 2, 1, 0, 3, 2 } };
		new GameObject("cream").AddComponent<CreamController>();
		// The lip is put 50 units to the side, away from every drag path on the table.
		Add<JuingongLip>(Go("lip", new Vector3(50f, 0f, 0f), null, 0.1f), l => l.InnerCollider = l.OuterCollider = l.GetComponent<Collider>());
		// The side tray at x -3, where the side tray test places its plate.
		Tray<SunbanJojulja>(-3f, 0f).depthLen = 9.5f;
		hub.playButton = Prefab(new GameObject("play"));
		hub.playButton.AddComponent<PlayAdsButton>();
		// The unlock popup's yes and no colliders sit at 30% and 70% of the screen width, in front
		// of the GUI camera.
		Add<GetNewItemUI>(hub.getNewItem, u => { u.yes = Button(0.3f, 0.5f, u.transform); u.no = Button(0.7f, 0.5f, u.transform); });
		return hub;
	}

	// A tray at (x, 0, z): its shelf, plate holder and collider, and blank objects for its other parts and item sets.
	static T Tray<T>(float x, float z) where T : Component
	{
		Vector3 p = new Vector3(x, 0f, z);
		var shelf = Go("shelf", p);
		// The plate holder is a child of the shelf. Moving the shelf carries the holder and
		// everything under it.
		var holder = Go("holder", p, shelf.transform);
		return Add<T>(Go(typeof(T).Name, p), t =>
		{
			foreach (var f in typeof(T).GetFields())
			{
				// Only Transform, GameObject and Collider fields are filled; others keep their
				// defaults.
				if (f.FieldType != typeof(Transform) && f.FieldType != typeof(GameObject) && f.FieldType != typeof(Collider)) continue;
				// TrayShelf and PlateHolder take the two objects made above. Every other field
				// gets a child of the holder, so item sets like ItemA and ItemB scroll with it.
				var o = f.Name == "TrayShelf" ? shelf : f.Name == "PlateHolder" ? holder : Go(f.Name, p, holder.transform);
				// Collider fields get a 2 by 0.1 by 0.6 box at the tray's position.
				if (f.FieldType == typeof(Collider)) o.AddComponent<BoxCollider>().size = new Vector3(2f, 0.1f, 0.6f);
				f.SetValue(t, f.FieldType == typeof(Transform) ? o.transform : f.FieldType == typeof(GameObject) ? o : o.GetComponent<Collider>());
			}
		});
	}

	static T Item<T>(GameObject set, float x, Action<T> init) where T : Component
	{
		// Slots lie at z -1.6, the depth at which the tests build their bottom trays. Each item
		// gets a 0.3 box to be picked up by.
		var slot = Go("slot", new Vector3(x, 0f, -1.6f), set.transform);
		return Add<T>(Go(typeof(T).Name, slot.transform.position, slot.transform, 0.3f), init);
	}

	// A piping bag of the topping tray; lockNum above 0 makes it an extra item locked under that number.
	static BottomTrayPippingItem Pipping(BottomTopingSunbanJojulja tray, float x, int lockNum = 0)
	{
		// Tray fills pippingPrefabs with a blank object, so the first call swaps in a bag prefab
		// with a renderer, tip and nozzle. Later calls on the same tray reuse it.
		if (tray.pippingPrefabs.GetComponent<MeshRenderer>() == null)
		{
			tray.pippingPrefabs = Prefab(Rend(new GameObject("bag")));
			Go("tip", Vector3.zero, tray.pippingPrefabs.transform);
			Go("nozzle", Vector3.zero, tray.pippingPrefabs.transform);
		}
		return Item<BottomTrayPippingItem>(tray.ItemA, x, b =>
		{
			b.readMeshVertexObject = new GameObject("profile");
			// Four profile points on the unit circle at steps of about a quarter turn: roughly
			// (1,0,0), (0,0,1), (-1,0,0) and (0,0,-1).
			for (int i = 0; i < 4; i++) Go("v", new Vector3(Mathf.Cos(i * 1.57f), 0f, Mathf.Sin(i * 1.57f)), b.readMeshVertexObject.transform);
			b.pippingHolder = b.gameObject;
			b.pippingMesh = Prefab(Rend(new GameObject("strand")));
			b.pippingMesh.AddComponent<MeshFilter>();
			b.pippingMesh.AddComponent<PippingMesh>();
			b.radius = 0.05f;
			// With the default 0 the bag is unlocked. The unlocking test passes 1 to lock it under
			// extra item 1.
			b.isExItem = lockNum > 0;
			b.ExItemNum = lockNum;
		});
	}

	static EumsikMulchae Food(Vector3 p)
	{
		// Every food comes from the shared blueprint bp, so Tool must have run before this.
		return Foods.CreateTableFood(new EumsikGakChae(bp, p.GetHashCode(), true), null, p, Quaternion.identity);
	}

	static void Touch(Vector2 p, TouchPhase ph, int frames = 1)
	{
		// The touch stays set for all the frames run. Frames above 1 mean a press held in one
		// phase.
		Host.SetTouches(Host.Touch(0, p, ph));
		Host.RunFrames(frames);
	}

	static void Tap(Camera c, Component o)
	{
		Vector2 p = c.WorldToScreenPoint(o.transform.position);
		Touch(p, TouchPhase.Began);
		Touch(p, TouchPhase.Ended);
		// Clearing the touches and running one more frame lets components see that the finger is
		// gone.
		Host.SetTouches();
		Host.RunFrames(1);
	}

	// Presses long enough to pick up what is there, drags through the points (each over the given frames) and lets go.
	static void Drag(Vector3 from, int frames, params Vector3[] path) { Drag(10, from, frames, path); }

	// The same after holding still for the given frames: 90 make a long press.
	static void Drag(int hold, Vector3 from, int frames, params Vector3[] path)
	{
		// Each leg moves in frames equal steps, ending exactly on the target when i equals frames.
		// With 10 frames, the first step goes a tenth of the way. Each leg ends with 10 still
		// frames, and the last point is where the finger lifts.
		Vector2 p = cam.WorldToScreenPoint(from);
		Touch(p, TouchPhase.Began);
		Touch(p, TouchPhase.Stationary, hold);
		foreach (Vector3 w in path)
		{
			Vector2 q = cam.WorldToScreenPoint(w);
			for (int i = 1; i <= frames; i++) Touch(Vector2.Lerp(p, q, (float)i / frames), TouchPhase.Moved);
			Touch(p = q, TouchPhase.Stationary, 10);
		}
		Touch(p, TouchPhase.Ended);
		Host.SetTouches();
		Host.RunFrames(2);
	}

	[Fact]
	public void SideTray_ALongPressedTableGroupGoesOntoAPlateAndALongPressDragsItBackOntoTheTable()
	{
		var hub = Tool();
		// The icon child serves as both the on and off image of the side tray button.
		Add<TrayButton>(hub.trayRootButton, t => { t.trayOn = t.trayOff = t.transform.GetChild(0).gameObject; t.col = t.gameObject.AddComponent<BoxCollider>(); });
		Add<BackButton>(hub.backButton, t => t.sprite = t.transform.GetChild(0)).sprite.gameObject.AddComponent<SpriteRenderer>();
		var tray = Singleton<SunbanJojulja>.Instance;
		tray.TrayFoodPrefab = Prefab(new GameObject("trayFood"));
		tray.TrayFoodPrefab.AddComponent<BoxCollider>();
		tray.TrayFoodPrefab.AddComponent<SunbanEumsik>();
		// The plate sits under the side tray's plate holder, at the tray's position x -3.
		var plate = Add<JubangPlate>(Go("plate", new Vector3(-3f, 0f, 0f), tray.PlateHolder, 0.5f));
		Host.RunFrames(1);
		EumsikMulchae a = Food(new Vector3(0f, 0f, 0.5f)), b = Food(new Vector3(0.5f, 0f, 0.5f));
		// The two foods are 0.5 apart and picked up as one group. The test expects the copies on
		// the plate in the order b, a.
		var kept = new[] { b.Instance, a.Instance };
		Host.RunFrames(1);
		// A 90-frame hold is a long press. It moves the whole group onto the plate, destroying
		// both table foods and leaving the tray open.
		Drag(90, a.transform.position, 10, plate.transform.position);
		Assert.False(tray.IsClosed);
		Assert.True(a == null && b == null && Foods.tableFood.Count == 0);
		var copies = plate.GetTrayFoods().ToArray();
		Assert.Equal(kept, Array.ConvertAll(copies, f => f.Instance));
		tray.Open();
		// A normal drag off the plate brings both foods back to the table. Each lands within 0.05
		// of the drop point.
		Drag(plate.transform.position, 10, new Vector3(1f, 0f, 0.5f));
		Assert.True(copies[0] == null && copies[1] == null && plate.GetTrayFoods().Count == 0);
		Assert.Equal(2, Foods.tableFood.Count);
		foreach (var f in kept) Assert.True((f.Object.transform.position - new Vector3(1f, 0f, 0.5f)).magnitude < 0.05f);
		// A long-press drag on the table moves the group without sending it to the plate.
		Drag(90, new Vector3(1f, 0f, 0.5f), 10, new Vector3(0f, 0f, -0.5f));
		Assert.Equal(2, Foods.tableFood.Count);
		Assert.Empty(plate.GetTrayFoods());
	}

	[Fact]
	public void Shaker_ShakingOverAFoodAddsItsTasteAndSplat()
	{
		var hub = Tool();
		var tray = Singleton<SunbanJojulja>.Instance;
		// The tray button's collider is at the left edge of the screen, clear of the shaker's
		// path.
		Add<TrayButton>(hub.trayRootButton, b => { b.col = Button(0.1f, 0.5f); b.trayP = Anim(new GameObject(), "buttonAnim").gameObject; b.trayOn = b.trayOff = new GameObject(); });
		var shaker = Add<SunbanHangmok>(Go("pepper", new Vector3(-3f, 0f, 0f), tray.PlateHolder, 0.3f), h =>
		{
			h.taste = SpiceTaste.PEPPERY;
			h.particleSystem = Go("holes", h.transform.position, h.transform).AddComponent<ParticleSystem>();
			h.burstParticleSystem = Go("burst", h.transform.position, h.transform).AddComponent<ParticleSystem>();
			h.pepper = new SoriHyogwa();
			h.UseSplat = true;
			h.SplatColor = Color.red;
		});
		Host.RunFrames(1);
		var food = Food(new Vector3(0f, 0f, 0.5f));
		// With offset 10, the test expects the particle system tilted exactly 10 degrees about x,
		// not 20 or more.
		Singleton<GiguJojulja>.Instance.TrayItemParticleOffsetX = 10f;
		tray.Open();
		// Two points 0.3 apart in z, at height 0.5 above the food. The drag passes over it four
		// times.
		Vector3 up = new Vector3(0f, 0.5f, 0.65f), down = new Vector3(0f, 0.5f, 0.35f);
		Drag(shaker.transform.position, 10, up, down, up, down);
		// Four passes are expected to add a peppery value of 4 and a burst of 20 particles.
		Assert.Equal(4f, food.Instance.Peppery);
		Assert.Equal(20, shaker.burstParticleSystem.particleCount);
		Assert.Equal(Color.red, food.Instance.frontMaterial.GetColor("_SplatColor"));
		Assert.True((shaker.particleSystem.transform.localRotation * Vector3.forward - Quaternion.Euler(10f, 0f, 0f) * Vector3.forward).magnitude < 0.01f); // the offset is added once
		Assert.True(tray.IsClosed);
	}

	[Fact]
	public void BottomTrays_ButtonsOpenCloseAndSwitchTheSetsDragsScrollAndTheCameraFollows()
	{
		// Each tray button gets its own animated object with both clips it may play.
		Func<GameObject> trayP = () => Anim(new GameObject(), "buttonAnim", "buttonAnimDeco").gameObject;
		var hub = Tool();
		var bottom = Tray<BottomSunbanJojulja>(-2.4f, -1.6f);
		var button = Add<TrayBottomButton>(hub.trayBottomButton, b => { b.col = Button(0.1f, 0.9f, b.transform); b.trayP = trayP(); b.trayOn = new GameObject(); b.trayOff = new GameObject(); });
		// The bottom tray button is shown by the hub before it can be tapped.
		hub.ShowBottomTrayBtn();
		Host.RunFrames(2);
		Tap(gui, button.col);
		Host.RunSeconds(1f);
		Assert.True(!bottom.IsClosed && button.trayOn.activeSelf);
		Assert.Equal(0f, bottom.TrayShelf.localPosition.y, 3);
		// Opening moves the camera to z -0.05; closing is expected to bring it back to 0.
		Assert.Equal(-0.05f, cam.transform.position.z, 2);
		// A drag along x on the open tray is expected to scroll its plate holder about 0.5 along
		// z.
		Drag(new Vector3(-2.4f, 0f, -1.5f), 10, new Vector3(-1.9f, 0f, -1.5f));
		Assert.InRange(bottom.PlateHolder.localPosition.z, -0.55f, -0.45f);
		// A tap away from the tray, at z 1, closes it.
		Tap(cam, Go("floor", new Vector3(0f, 0f, 1f)).transform);
		Host.RunSeconds(1f);
		Assert.True(bottom.IsClosed);
		Assert.Equal(0f, cam.transform.position.z, 2);

		hub = Tool();
		// A 4:3 screen, so the topping tray's holder keeps a small shift of -0.015 even when it is
		// not scrolled.
		Host.SetScreen(1024, 768);
		var top = Tray<BottomTopingSunbanJojulja>(2.4f, -1.6f);
		var deco = Tray<BottomDecoSunbanJojulja>(0f, -1.6f);
		for (int i = 0; i < 2; i++)
		{
			// n copies i, so each lambda keeps its own index rather than the loop's final value.
			int n = i;
			hub.trayBottomDecoButton.Add(Add<TrayBottomDecoButton>(Button(0.3f + 0.1f * n, 0.9f).gameObject, b => { b.col = b.GetComponent<Collider>(); b.trayP = trayP(); b.trayOn = new GameObject(); b.trayOff = new GameObject(); b.idx = n; }).gameObject);
			// Topping tabs sit 0.3 in front of the GUI camera, 0.05 apart in height, each with a
			// 0.02 box.
			var tab = Go("tab", gui.transform.position + new Vector3(0f, 0.05f * n, 0.3f));
			tab.AddComponent<BoxCollider>().size = Vector3.one * 0.02f;
			hub.trayBottomTopingButton.Add(Add<BottomTopingDecoButton>(tab, b => { b.col = b.GetComponent<Collider>(); b.trayP = trayP().transform; b.trayOn = b.trayOff = new GameObject().transform; b.idx = n; }).gameObject);
		}
		Func<int, Component> decoTab = n => hub.trayBottomDecoButton[n].transform, topTab = n => hub.trayBottomTopingButton[n].transform;
		Host.RunFrames(2);
		Tap(gui, decoTab(1));
		Assert.True(!deco.IsClosed && deco.ItemB.activeSelf && !deco.ItemA.activeSelf);
		// Tapping the other tab closes the open set first. The second set opens only after the 0.5
		// s run below.
		Tap(gui, decoTab(0));
		Assert.True(deco.IsClosed);
		Host.RunSeconds(0.5f);
		Assert.True(!deco.IsClosed && deco.ItemA.activeSelf && !deco.ItemB.activeSelf);
		Drag(new Vector3(0f, 0f, -1.6f), 10, new Vector3(0f, 0f, -1.4f));
		Assert.InRange(deco.PlateHolder.localPosition.z, 0.33f, 0.43f);
		// Tapping the tab of the open set closes the tray.
		Tap(gui, decoTab(0));
		Assert.True(deco.IsClosed);
		Tap(gui, topTab(1));
		Host.RunSeconds(1f);
		Assert.True(!top.IsClosed && top.ItemB.activeSelf && !top.ItemA.activeSelf);
		// A drag with no path is a press and release in place. It must not undo the 4:3 shift.
		Drag(new Vector3(2.4f, 0f, -1.5f), 10);
		Assert.Equal(-0.015f, top.PlateHolder.localPosition.z, 4); // the 4:3 shift is kept
		Drag(new Vector3(2.4f, 0f, -1.5f), 10, new Vector3(2f, 0f, -1.5f));
		Assert.InRange(top.PlateHolder.localPosition.z, 0.33f, 0.43f);
		int opened = 0, closed = 0;
		// The listeners are attached after the tray opened, so only the close by the tab can reach
		// them.
		top.OnBottomSunbanOpen += () => opened++;
		top.OnBottomSunbanClosed += () => closed++;
		Tap(gui, topTab(1));
		Assert.True(top.IsClosed);
		Assert.True(opened == 0 && closed == 1); // closing by the tab tells the listeners so
	}

	[Fact]
	public void TrayItems_BoxRibbonCreamStickerPowderPipingAndSauceDoTheirWork()
	{
		var hub = Tool();
		var deco = Tray<BottomDecoSunbanJojulja>(-1.5f, -1.6f);
		var top = Tray<BottomTopingSunbanJojulja>(1.5f, -1.6f);
		Tray<BottomSunbanJojulja>(0f, 3f);
		// With both scroll values at 0, opening these trays is not expected to move the camera.
		deco.camScrollY = top.camScrollY = 0f;
		deco.butPrefabs = Prefab(new GameObject("but"));
		var togo = new GameObject("togo");
		// The box has four sides with renderers. The fourth gets a lid whose child is the ribbon.
		for (int i = 0; i < 4; i++)
		{
			Rend(Go("part", Vector3.zero, deco.butPrefabs.transform));
			Rend(Go("side", Vector3.zero, togo.transform));
		}
		Rend(Go("ribbon", Vector3.zero, Rend(Go("lid", Vector3.zero, togo.transform.GetChild(3))).transform));
		Add<DecoDishJojulja>(new GameObject("dish"), d => { d.togoBox = togo; d.boxCollider = Go("box", new Vector3(-2f, 0f, 1f), null, 0.6f).GetComponent<Collider>(); });
		var cake = Go("cake", new Vector3(0f, 0f, 1f), null, 0.6f);
		cake.layer = 10;
		var cream = Go("cream", new Vector3(2f, 0f, 1f), null, 0.6f);
		cream.layer = 16;
		// The cream has two points at height 0.3, one at its centre and one about 0.35 away. Both
		// start at Color32's default, transparent black.
		cream.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(0f, 0.3f, 0f), new Vector3(0.25f, 0.3f, 0.25f) }, colors32 = new Color32[2] };
		var powder = Go("powder", new Vector3(1f, 0f, 0.6f), null, 0.6f);
		powder.AddComponent<PowderMesh>();
		// One transparent point just above the powder's centre, for the shaker to colour.
		powder.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(0f, 0.3f, 0.02f) }, colors32 = new Color32[1] };
		var bowl = Rend(Go("bowl", new Vector3(3f, 0f, -1f)));
		Add<TrayBottomButton>(hub.trayBottomButton, t => { t.inkMark = new GameObject(); t.col = Button(0.1f, 0.1f, t.transform); });
		Foods.MixtureMaterial = new Material(Shader.Find("Mixture"));
		Add<GasRangeJojulja>(new GameObject("range"), g => { g.Bw = bowl.AddComponent<BowlMixture>(); g.button = new GameObject(); g.WheelCollider = Go("wheel", new Vector3(0f, 0f, 9f), null, 0.1f).GetComponent<Collider>(); });
		Texture boxTex = new Texture(), ribbonTex = new Texture();
		var box = Item<BottomTrayBoxItem>(deco.ItemA, -2.3f, b => { Rend(Go("a", Vector3.zero, b.transform)); Rend(Go("b", Vector3.zero, b.transform)); b.boxTexture = boxTex; });
		var ribbon = Item<BottomTrayRibbonItem>(deco.ItemA, -1.9f, r => { Rend(r.gameObject); r.ribbonTexture = ribbonTex; });
		var sticker = Item<BottomTrayDecoItem>(deco.ItemA, -1.5f, d => { d.targetScale = 1f; d.decoPrefab = Prefab(Rend(new GameObject("star"))); d.decoPrefab.AddComponent<DecoItem>(); });
		var bag = Item<BottomTrayCream>(deco.ItemA, -1.1f, c => { c.isBut = true; c.pippingHolder = c.gameObject; c.pippingColor = Color.red; });
		var piping = Pipping(top, 0.7f);
		var shaker = Item<BottomTrayParticleItem>(top.ItemA, 1.1f, p => { Rend(Go("body", p.transform.position, p.transform)); p.particleSystem = Go("holes", p.transform.position, p.transform).AddComponent<ParticleSystem>(); p.ShakeEmitRate = 5; p.subTargetColor = Color.green; });
		var sauce = Item<BottomTraySauceItem>(top.ItemA, 1.5f, b => { for (int i = 0; i < 3; i++) Rend(Go("part", b.transform.position, b.transform)); b.targetScale = 1f; b.targetColor = Color.blue; b.isPossible = true; });
		Host.RunFrames(3);
		// A box item dropped on the dish's box collider closes its tray. It must leave the holder
		// where it was.
		Drag(box.transform.position, 10, new Vector3(-2f, 0f, 1f));
		Assert.True(deco.IsClosed);
		Assert.Equal(0f, deco.PlateHolder.localPosition.z); // dragging an item does not scroll its tray
		Drag(ribbon.transform.position, 10, new Vector3(-2f, 0f, 1f));
		// The third side takes the box texture and the ribbon takes the ribbon texture. The food
		// manager records both.
		Assert.Equal(boxTex, togo.transform.GetChild(2).GetComponent<Renderer>().material.mainTexture);
		Assert.Equal(ribbonTex, togo.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<Renderer>().material.mainTexture);
		Assert.True(Foods.curTogoBoxTexture == boxTex && Foods.curTogoBoxRibbonTexture == ribbonTex);
		Drag(sticker.transform.position, 10, cake.transform.position);
		// A sticker dropped on the cake lies flat, its back facing straight up.
		Assert.True((cake.GetComponentInChildren<DecoItem>().transform.rotation * Vector3.back - Vector3.up).magnitude < 0.01f); // it lies on the surface
		// The bag is released at the cream's centre. The test expects only the nearby point
		// painted opaque red, and the far one left transparent.
		Drag(bag.transform.position, 10, new Vector3(2f, 0.3f, 1f));
		Color32[] painted = cream.GetComponent<MeshFilter>().sharedMesh.colors32;
		Assert.True(painted[0].Equals(new Color32(255, 0, 0, 255)) && painted[1].a == 0);
		// Piping drawn across the cake, from x -0.2 to 0.2, leaves a strand mesh with vertices
		// under the cake.
		Drag(piping.transform.position, 10, new Vector3(-0.2f, 0f, 1f), new Vector3(0.2f, 0f, 1f));
		Assert.True(cake.GetComponentInChildren<PippingMesh>().GetComponent<MeshFilter>().sharedMesh.vertexCount > 0);
		// Thirty frames per leg give the shaker time to emit over the powder. The powder's point
		// must gain alpha.
		Drag(shaker.transform.position, 30, new Vector3(1f, 0.5f, 1.2f), new Vector3(1f, 0.5f, 0.1f));
		Assert.True(shaker.particleSystem.particleCount > 0 && powder.GetComponent<MeshFilter>().sharedMesh.colors32[0].a > 0);
		// A tap on the sauce alone is expected to colour the bowl blue within 2 s.
		Tap(cam, sauce);
		Host.RunSeconds(2f);
		Color c = bowl.GetComponent<Renderer>().material.color;
		Assert.True(c.r < 0.01f && c.b > 0.99f);
		// Reopens the tray by its flag and turns off parallel trays before dragging the sauce
		// toward the bowl.
		top.IsClosed = false;
		Singleton<GiguJojulja>.Instance.TrayParallel = false;
		Vector2 on = cam.WorldToScreenPoint(sauce.transform.position), off = cam.WorldToScreenPoint(new Vector3(3f, 0f, -1f));
		Touch(on, TouchPhase.Began);
		Touch(on, TouchPhase.Stationary, 10);
		Touch(off, TouchPhase.Moved, 10);
		Assert.True(top.IsClosed); // the sauce closes its own tray
		// The camera is at height 10, so y 9.5 is 0.5 below it.
		Assert.Equal(9.5f, sauce.transform.position.y, 1); // on the camera plane: the trays are not parallel
	}

	[Fact]
	public void Hearts_ATappedCoinAddsASavedHeartThatTheCountersShow()
	{
		var hub = Gui(SceneLoader.SceneList.JuBang);
		Add<HeartButton>(hub.heartButton, h => { h.tm = h.gameObject.AddComponent<TextMesh>(); h.sprite = h.transform; h.gameObject.AddComponent<SpriteRenderer>(); h.anim = Anim(h.gameObject, "hearyButton"); });
		var pocket = Add<CoinPocketButton>(hub.coinPocketButton, p => { p.tm = p.gameObject.AddComponent<TextMesh>(); p.anim = p.coinAnim = Anim(p.gameObject, "coinPocketOpen_v01", "updateCoinPocket_v01"); });
		var coin = Add<CoinController>(Go("coin", Vector3.zero, null, 1f), c => { c.upPtc = c.gameObject.AddComponent<ParticleSystem>(); c.bombPtc = new GameObject().AddComponent<ParticleSystem>(); });
		var anim = Anim(coin.gameObject, "coinDown_v01", "coinUp_v01", "coinIdle_v01");
		// Four hearts are saved before the pocket is shown. After a second, the pocket's text
		// shows that count.
		Data.SetHeartNum(4);
		hub.coinPocketButton.SetActive(true);
		Host.RunSeconds(1f);
		Assert.Equal("4", pocket.tm.text);
		Tap(cam, coin);
		Assert.True(anim.IsPlaying("coinUp_v01") && coin.upPtc.isPlaying);
		// Called by hand because the animation's end event does not fire here. It adds one heart:
		// 4 becomes 5.
		coin.RemoveCoin(); // the event at the end of "coinUp_v01"
		Host.RunSeconds(1f);
		Assert.Equal(5, PlayerPrefs.GetInt("HeartNum"));
		Assert.Equal("5", pocket.tm.text);
		hub.heartButton.SetActive(true);
		Host.RunFrames(3);
		// The heart button shows the saved count after being shown, read from the same store as
		// the pocket.
		Assert.Equal("5", hub.heartButton.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void GiftBox_OnlyAFinishedAdGivesTheExtraFoodAndTheCongrats()
	{
		var hub = Gui();
		// The gift box has a 1-unit collider at (0, 0, 1), straight under the camera.
		var box = Add<GiftBoxController>(Go("gift", new Vector3(0f, 0f, 1f), null, 1f), b => Anim(b.gameObject, "giftBoxDown"));
		var ad = Add<WatchAdUIJojulja>(hub.watchAdUI, w => { w.getItCol = Button(0.3f, 0.5f, w.transform); w.hideCol = Button(0.7f, 0.5f, w.transform); });
		Add<CongratsUI>(hub.congratsAdUI, c => { c.getItCol = Button(0.3f, 0.5f, c.transform); c.hideCol = Button(0.7f, 0.5f, c.transform); });
		Host.RunFrames(2);
		Tap(cam, box);
		Assert.True(hub.watchAdUI.activeSelf);
		// A skipped and a failed ad each leave the extra food locked and the congrats popup
		// hidden.
		foreach (var r in new[] { ShowResult.Skipped, ShowResult.Failed })
		{
			Host.AdResult = r;
			Tap(gui, ad.getItCol);
		}
		Assert.False(Data.ExFoodPossible(1) || hub.congratsAdUI.activeSelf);
		Tap(gui, ad.hideCol);
		Assert.False(hub.watchAdUI.activeSelf);
		// After the popup is hidden, the box is expected at the position it was placed at.
		Assert.Equal(new Vector3(0f, 0f, 1f), box.transform.localPosition); // back where it was placed
		Tap(cam, box);
		Host.AdResult = ShowResult.Finished;
		Tap(gui, ad.getItCol);
		// A finished ad unlocks extra food 1 and nothing else. The congrats popup replaces the
		// watch-ad popup.
		Assert.True(Data.ExFoodPossible(1) && !Data.ExFoodPossible(2));
		Assert.True(hub.congratsAdUI.activeSelf && !hub.watchAdUI.activeSelf);
		Assert.Equal(new Vector3(0f, 0f, 1f), box.transform.localPosition);
	}

	[Fact]
	public void Unlocking_ALockedItemUnlocksForTwentyHeartsOrAFinishedAd()
	{
		var hub = Tool();
		var tray = Tray<BottomTopingSunbanJojulja>(1f, -1.6f);
		// Item a is a piping bag locked as extra item 1; b is a powder shaker locked as extra item
		// 2.
		var a = Pipping(tray, 0.5f, 1);
		var b = Item<BottomTrayParticleItem>(tray.ItemA, 1.5f, p => { Rend(Go("body", p.transform.position, p.transform)); p.particleSystem = p.gameObject.AddComponent<ParticleSystem>(); p.isExItem = true; p.ExItemNum = 2; });
		var reward = Add<RewardUI>(Go("reward", new Vector3(2.5f, 0f, 1.5f), null, 0.4f), r =>
		{
			r.anim = Anim(r.gameObject, "rewardVid", "rewardVidIdle");
			r.gaugeBar = Go("gauge", r.transform.position, r.transform);
			Go("bar", r.transform.position, r.gaugeBar.transform).AddComponent<SpriteRenderer>().sharedMaterial = new Material(Shader.Find("Sprite"));
		});
		// Ten hearts, fewer than the twenty an unlock costs.
		Data.SetHeartNum(10);
		Host.RunFrames(2);
		Tap(cam, a);
		// With too few hearts, tapping the locked bag shows the need-20-hearts popup instead of
		// the unlock popup.
		Assert.True(hub.need20heart.activeSelf && !hub.getNewItem.activeSelf);
		Tap(cam, reward);
		// Before AdResult is set to Finished, tapping the reward leaves the bag locked.
		Assert.True(!Data.ExTopingPipperPossible(1) && a.playBtn != null);
		Host.AdResult = ShowResult.Finished;
		Tap(cam, reward);
		Assert.True(Data.ExTopingPipperPossible(1) && a.playBtn == null);
		// An ad unlock costs no hearts; the count stays 10.
		Assert.Equal(10, Data.GetHeartNum());
		Data.SetHeartNum(25);
		Tap(cam, b);
		Assert.True(hub.getNewItem.activeSelf);
		Tap(gui, hub.getNewItem.GetComponent<GetNewItemUI>().yes);
		Assert.True(Data.ExTopingPowderPossible(2) && b.playBtn == null && !hub.getNewItem.activeSelf);
		// With 25 hearts, yes on the unlock popup unlocks item 2 and costs 20, leaving 5.
		Assert.Equal(5, PlayerPrefs.GetInt("HeartNum"));
		Assert.Equal(0, Data.GetUnlockItem());
	}

	[Fact]
	public void Grade_TheSavedGradeShowsItsTierAndEachTierItsOwnNumber()
	{
		Host.Reset();
		new GameObject("touch").AddComponent<TouchSystem>();
		Func<GradeUIIcon> icon = () => Add<GradeUIIcon>(new GameObject("tier"), i => { i.icon = new GameObject(); i.questionMark = new GameObject(); i.tm = i.gameObject.AddComponent<TextMesh>(); });
		// Seven grade points are saved before the popup starts, against tiers of 2, 3, 4 and 5
		// points.
		Data.SetGradeNum(7);
		var ui = Add<GradeUI>(new GameObject("grade"), g =>
		{
			g.gradeA = icon(); g.gradeB = icon(); g.gradeC = icon(); g.gradeD = icon();
			g.gradeANum = 2; g.gradeBNum = 3; g.gradeCNum = 4; g.gradeDNum = 5;
			g.exitButton = g.gameObject.AddComponent<BoxCollider>();
			g.gradeButton = Add<GradeButton>(new GameObject("button"), b => b.tm = b.gameObject.AddComponent<TextMesh>());
			g.upgradeEffect = Add<UpgradeUI>(new GameObject("upgrade"), u => { u.backImg = new GameObject(); u.grade = u.gameObject.AddComponent<SpriteRenderer>(); u.spriteC = new Sprite(); u.spriteD = new Sprite(); }).gameObject;
			g.upgradeEffect.SetActive(false);
		});
		Func<string> texts = () => ui.gradeA.tm.text + " " + ui.gradeB.tm.text + " " + ui.gradeC.tm.text + " " + ui.gradeD.tm.text;
		Host.RunFrames(1);
		// Seven points fill A (2) and B (3), with 2 left for C, which shows 2/4. D shows an empty
		// text and its question mark.
		Assert.Equal("2/2 3/3 2/4 ", texts());
		Assert.True(ui.gradeC.icon.activeSelf && ui.gradeD.questionMark.activeSelf);
		Assert.Equal("2/4", ui.gradeButton.tm.text);
		// Adding 5 makes 12. A and B stay full, C fills at 4/4, and D gets the remaining 3 of 5,
		// so D's icon appears.
		ui.UpdateUI(5);
		Assert.True(ui.upgradeEffect.activeSelf && ui.gradeD.icon.activeSelf);
		var up = ui.upgradeEffect.GetComponent<UpgradeUI>();
		Assert.Same(up.spriteD, up.grade.sprite); // the popup shows the tier just reached
		Assert.Equal("2/2 3/3 4/4 3/5", texts());
		// Adding 4 saves 16. D shows 5/5 although the tiers total only 14.
		ui.UpdateUI(4);
		Assert.Equal(16, PlayerPrefs.GetInt("GradeNum"));
		Assert.Equal("2/2 3/3 4/4 5/5", texts());
	}

	[Fact]
	public void ParentalGate_OnlyAGrownUpsBirthYearOpensTheShop()
	{
		var hub = Gui();
		var shop = Add<ShopButton>(hub.shopButton, b => { b.col = Button(0.9f, 0.1f, b.transform); b.sprite = b.gameObject.AddComponent<SpriteRenderer>(); });
		// Keys 0 to 9 type their digit. Key 10 deletes, 11 confirms and 12 closes; each key's
		// value is its index.
		var keys = new ParentsLockKeypadKey[13];
		var pad = Add<ParentsLockKeypad>(hub.parentsLockPopup, k =>
		{
			for (int i = 0; i < 13; i++)
				keys[i] = Add<ParentsLockKeypadKey>(Button(0.1f + 0.06f * i, 0.5f, k.transform).gameObject, c => { c.keyValue = i; c.isDelBtn = i == 10; c.isOkBtn = i == 11; c.isCloseBtn = i == 12; });
			k.keypadKeys = keys[..10];
			k.backKey = keys[10];
			k.okKey = keys[11];
			k.closeKey = keys[12];
			k.fieldText = k.gameObject.AddComponent<TextMesh>();
			Anim(k.gameObject, "parentsNoanim");
		});
		int thisYear = DateTime.Now.Year;
		// Types a year one digit at a time by tapping the key with that digit's index.
		Action<int> type = year => { foreach (char d in year.ToString()) Tap(gui, keys[d - '0']); };
		Host.RunFrames(3);
		Tap(gui, shop.col);
		Assert.True(pad.gameObject.activeSelf);
		Tap(gui, keys[12]);
		Assert.False(pad.gameObject.activeSelf);
		Tap(gui, shop.col);
		Vector2 one = gui.WorldToScreenPoint(keys[1].transform.position);
		Touch(one, TouchPhase.Began);
		Touch(one, TouchPhase.Stationary, 5);
		Touch(one, TouchPhase.Ended);
		// A key held for five frames is expected to type only one digit.
		Assert.Equal(1, pad.GetDate()); // a held key types once
		Tap(gui, keys[10]);
		// A year 13 before the current one is refused: the pad plays its refusal clip and the shop
		// stays closed.
		type(thisYear - 13);
		Tap(gui, keys[11]);
		Assert.True(pad.GetComponent<Animation>().IsPlaying("parentsNoanim") && !hub.shop.activeSelf);
		// Four deletes clear the four typed digits before the next year is entered.
		for (int i = 0; i < 4; i++) Tap(gui, keys[10]);
		type(thisYear - 14);
		// The field shows the typed digits separated by three spaces.
		Assert.StartsWith(string.Join("   ", (thisYear - 14).ToString().ToCharArray()), pad.fieldText.text);
		Tap(gui, keys[11]);
		Assert.True(!pad.gameObject.activeSelf && hub.shop.activeSelf && hub.isShopOpen);
		// An accepted year opens the shop and saves ParentMode as 1.
		Assert.Equal(1, PlayerPrefs.GetInt("ParentMode"));
	}

	[Fact]
	public void SpawnBounds_FoodSpawnsAboveTheGroundBetweenTheWalls()
	{
		Host.Reset();
		new GameObject("touch").AddComponent<TouchSystem>();
		Go("ground", new Vector3(0f, -1f, 0f)).AddComponent<GroundMarker>();
		Add<LeftWallMarker>(Go("left", new Vector3(-5f, 0f, 0f)), m => m.offset = 0.5f);
		Add<RightWallMarker>(Go("right", new Vector3(5f, 0f, 0f)), m => m.offset = 0.5f);
		var foods = new GameObject("foods").AddComponent<EumsikJojulja>();
		var food = Go("food", new Vector3(-9f, -4f, 0f)).AddComponent<EumsikMulchae>();
		Host.RunFrames(1);
		// A food at (-9, -4) is expected at (-4, 0.5): pulled inside the left wall and up above
		// the ground.
		Assert.Equal(new Vector2(-4f, 0.5f), foods.SolveSpawnPoint(food));
		food.transform.position = new Vector3(9f, 3f, 0f);
		// At (9, 3) only x is pulled in, to 4; a height above the ground is kept.
		Assert.Equal(new Vector2(4f, 3f), foods.SolveSpawnPoint(food));
		// With true, the position comes back unchanged.
		Assert.Equal(new Vector2(9f, 3f), foods.SolveSpawnPoint(food, true));
		var d = new MultiKeyDictionary<string, int, string>();
		// Indexing by the first key gives an inner map; both keys must be present for ContainsKey
		// to be true.
		d["a"][1] = "x";
		Assert.Equal("x", d["a"][1]);
		Assert.True(d.ContainsKey("a", 1) && !d.ContainsKey("a", 2) && !d.ContainsKey("b", 1));
	}
}
