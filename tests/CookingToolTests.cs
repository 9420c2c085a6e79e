/*
 * Runs xUnit scenarios for the kitchen tools. Each test builds a fresh scene with Rig and adds one
 * tool with its props. Food and liquid are then spawned by reflection through EumsikJojulja's
 * non-public methods, frames and touches are driven through Host, and the test asserts on cooking
 * progress, colours, poses and the table lists. The shared state sits in static fields that each
 * Rig overwrites. xUnit runs the tests of one class one at a time, so no two tests hold those
 * fields at once. Console.Error is swapped for a StringWriter so that NoErrors can require an
 * empty error log, and Dispose restores it.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Each tool scene on a kitchen rig (cameras, touch, sound, food manager, tool root); food comes in
// through EumsikJojulja as the tray puts it down.
public class CookingToolTests : IDisposable
{
	/// <summary>
	/// This is captured once, when the class loads, so that Dispose can put the real error stream
	/// back after Rig has redirected it.
	/// </summary>
	static readonly TextWriter stderr = Console.Error;
	/// <summary>
	/// A new writer is made on each Rig, so only text written to Console.Error during the current
	/// test is checked.
	/// </summary>
	static StringWriter err;
	/// <summary>
	/// These are set by Rig and read by the helpers and the tests, and every Rig replaces them.
	/// </summary>
	static EumsikJojulja ej;
	static GiguJojulja gigu;
	static EumsikBoksa bp;

	static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	static GameObject Go(string name, params Type[] comps)
	{
		var g = new GameObject(name);
		foreach (var c in comps) g.AddComponent(c);
		return g;
	}

	static Material Mat() { return new Material((Shader)null); }

	/// <summary>
	/// Any error text logged since Rig makes this equality fail, and the assertion message then
	/// shows that text.
	/// </summary>
	static void NoErrors() { Assert.Equal("", err.ToString()); }

	/// <summary>
	/// Builds eight corners of half-size s, taking -s or +s on x, y and z from bits 0, 1 and 2 of
	/// i, so i = 5 (binary 101) gives (s, -s, s). The normals reuse the positions, and only the z =
	/// -s face (vertices 0..3) and the z = +s face (4..7) get triangles.
	/// </summary>
	static Mesh Box(float s)
	{
		var v = new Vector3[8];
		for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) == 0 ? -s : s, (i & 2) == 0 ? -s : s, (i & 4) == 0 ? -s : s);
		return new Mesh { vertices = v, normals = v, triangles = new[] { 0, 1, 3, 0, 3, 2, 4, 6, 7, 4, 7, 5 } };
	}

	/// <summary>
	/// Euler(90, 0, 0) turns forward from +z to -y, so each camera made here looks straight down.
	/// </summary>
	static Camera Cam(string name, Vector3 pos)
	{
		var c = Add<Camera>(name);
		c.transform.position = pos;
		c.transform.rotation = Quaternion.Euler(90, 0, 0);
		return c;
	}

	// The kitchen's persistent objects and a tool root looking straight down at the tool at the origin.
	static void Rig()
	{
		// Reset runs before the redirect, so anything it writes to Console.Error goes to the
		// previous writer and not into the new log.
		Host.Reset();
		Console.SetError(err = new StringWriter());
		var cam = Cam("cam", Vector3.up);
		// With the MainCamera tag this camera is the one Camera.main returns, and the gas-range
		// test projects its knob through it.
		cam.tag = "MainCamera";
		cam.gameObject.AddComponent<GameCamera>();
		Cam("gui", Vector3.down * 50).gameObject.AddComponent<GUICamera>().gameObject.AddComponent<SunbanCamera>();
		var sys = Go("sys", typeof(TouchSystem), typeof(SoriJojulja), typeof(ParticleHub), typeof(SceneLoader));
		var sori = sys.AddComponent<PicaSoriJungsim>();
		// Every public field gets a new instance of its own type from the parameterless
		// constructor, so no field is left null. A field type without such a constructor would
		// make Activator throw.
		foreach (var f in typeof(PicaSoriJungsim).GetFields())
			f.SetValue(sori, Activator.CreateInstance(f.FieldType));
		// These three components are added disabled, so in Unity terms their per-frame updates are
		// not called while the tests drive the scene.
		sys.AddComponent<GiguLoader>().enabled = false;
		sys.AddComponent<SunbanJojulja>().enabled = false;
		var gui = sys.AddComponent<GuiJojulja>();
		gui.enabled = false;
		gui.trayRootButton = new GameObject("trayBtn");
		gui.trayRootButton.AddComponent<TrayButton>().col = gui.trayRootButton.AddComponent<BoxCollider>();
		gui.backButton = new GameObject("back");
		gui.trayBottomButton = new GameObject("inkBtn");
		var ink = gui.trayBottomButton.AddComponent<TrayBottomButton>();
		ink.col = gui.trayBottomButton.AddComponent<BoxCollider>();
		// A single object fills all three mark slots.
		ink.inkMark = ink.trayOn = ink.trayOff = new GameObject("mark");
		var food = Go("food", typeof(EumsikMulchae), typeof(EumsikKkulGi), typeof(MeshCollider), typeof(Rigidbody));
		var pack = Go("pack", typeof(PackedFoodGameObject), typeof(PackFoodDrag), typeof(BoxCollider));
		var liquid = Go("liquid", typeof(LiquidFoodGameObject), typeof(LiquidDrag));
		var surface = Add<MeshRenderer>("surface");
		surface.sharedMaterial = Mat();
		// The surface is parented under the liquid before the liquid is made a prefab, so the
		// prefab carries it as a child.
		surface.transform.SetParent(liquid.transform);
		Host.MakePrefab(food);
		Host.MakePrefab(pack);
		Host.MakePrefab(liquid);
		ej = sys.AddComponent<EumsikJojulja>();
		ej.FoodPrefab = food;
		ej.PackPrefab = pack;
		// One material object is shared by all three slots.
		ej.FoodFrontMaterial = ej.MixtureMaterial = ej.Liquid = Mat();
		bp = Add<EumsikBoksa>("bp");
		bp.DisplayMesh = bp.HullMesh = Box(0.02f);
		bp.LiquidColor = new Color(1f, 0.8f, 0.2f, 1f);
		gigu = Add<GiguJojulja>("tool");
		gigu.targetCam = Cam("target", Vector3.up).transform;
		// Both fields point at the tool object's own transform, which stays at the origin below
		// the cameras.
		gigu.tool = gigu.toolGigu = gigu.transform;
		gigu.spawnPos = new GameObject("spawn").transform;
		gigu.liquid = liquid;
		gigu.foodScale = 1f;
		gigu.toolRadius = 0.2f;
	}

	// EumsikJojulja's spawn calls are internal: called as the tray calls them, with no finger.
	static object Call(string m, params object[] a)
	{
		// GetMethod throws if the name is overloaded and returns null for an unknown name, which
		// makes Invoke fail. An exception thrown by the invoked method arrives wrapped in
		// TargetInvocationException.
		return typeof(EumsikJojulja).GetMethod(m, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ej, a);
	}

	static EumsikGakChae Food(Vector3 pos, string create = "CreateFood")
	{
		var f = (EumsikGakChae)Call("CreateFoodInstance", bp);
		// The create argument names the spawn method, CreateFood or CreatePack, and both are
		// passed the same arguments: the instance, null where a finger would go, the position, no
		// rotation, two false flags and 10.
		Call(create, f, null, pos, Quaternion.identity, false, false, 10);
		return f;
	}

	static LiquidFoodInstance Liquid(Vector3 pos)
	{
		var l = (LiquidFoodInstance)Call("CreateLiquidInstance", Box(0.05f));
		// The colour is set before spawning, and the frying test expects this colour multiplied by
		// FryedColor afterwards.
		l.SetColor(new Color(0.9f, 0.9f, 0.6f, 1f));
		Call("CreateLiquid", l, null, pos, Quaternion.identity, false, false, 10);
		return l;
	}

	/// <summary>
	/// The check passes when the absolute channel differences sum to less than 0.01. For example,
	/// 0.003 on r plus 0.004 on g gives 0.007, which passes.
	/// </summary>
	static void Near(Color a, Color b) { Assert.True(Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b) + Math.Abs(a.a - b.a) < 0.01f, a + " != " + b); }

	/// <summary>
	/// Each call sets a single touch for finger 0 and advances exactly one frame.
	/// </summary>
	static void Touch(Vector2 pos, TouchPhase phase) { Host.SetTouches(Host.Touch(0, pos, phase)); Host.RunFrames(1); }

	/// <summary>
	/// Began and Ended fall on consecutive frames, and the touches are then cleared so that later
	/// frames see no finger.
	/// </summary>
	static void Tap(Vector2 pos) { Touch(pos, TouchPhase.Began); Touch(pos, TouchPhase.Ended); Host.SetTouches(); }

	// The teardown of the tools that the frying-pan and pot tests do not leave runs here, its log dropped.
	public void Dispose() { Host.Reset(); Console.SetError(stderr); }

	/// <summary>
	/// The single frame at the end lets the components added here run once before any food is
	/// placed.
	/// </summary>
	static FryingPanController Pan()
	{
		Rig();
		var pan = gigu.gameObject.AddComponent<FryingPanController>();
		pan.PanTransform = gigu.transform;
		pan.PanRadius = 0.1f;
		pan.CollisionRotationPivot = new GameObject("pivot").transform;
		pan.ComponentToAttach = pan.gameObject.AddComponent<GiguBupoom>();
		pan.CookingEffect = GiguHyogwa.FRYING;
		pan.fryingLoop = new SoriJeryo(pan.gameObject.AddComponent<AudioSource>());
		Object.FindObjectOfType<ParticleHub>().huraiOilbubble = Add<ParticleEffect>("oilBubble");
		var oil = Add<Oil>("oil");
		oil.gameObject.AddComponent<MeshFilter>().sharedMesh = Box(0.1f);
		oil.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		Host.RunFrames(1);
		return pan;
	}

	[Fact]
	public void FryingPanFriesFoodAndSpringsBackFromATouch()
	{
		var pan = Pan();
		var food = Food(new Vector3(0, 0.02f, 0));
		var liquid = Liquid(new Vector3(0.05f, 0, 0));
		Host.RunSeconds(5f);
		// The pan's ComponentToAttach type, GiguBupoom, must now be on the fried food.
		Assert.NotNull(food.Object.GetComponent<GiguBupoom>());
		// After five seconds Fryed must be about 0.5, a rate of about 0.1 per second, which
		// matches the 0.1 after one second in PanAndPotCookFoodLyingAfterAPack.
		Assert.InRange(food.Fryed, 0.49f, 0.51f);
		Near(new Color(0.9f, 0.9f, 0.6f, 1f) * EumsikGakChae.FryedColor, liquid.GetColor());
		Assert.InRange(Object.FindObjectOfType<Oil>().MaxTimeSpeed, 9.9f, 10f);
		// Holding this point for ten frames must push the pivot more than 0.002 along +x. Thirty
		// frames after release it must be back within 0.001 of the origin.
		var p = new Vector2(840, 360);
		Touch(p, TouchPhase.Began);
		Touch(p, TouchPhase.Stationary);
		Host.RunFrames(10);
		Assert.True(pan.CollisionRotationPivot.position.x > 0.002f);
		Touch(p, TouchPhase.Ended);
		Host.SetTouches();
		Host.RunFrames(30);
		Assert.True(pan.CollisionRotationPivot.position.magnitude < 1e-3f);
		gigu.DestroyTool();
		Host.RunFrames(1);
		// Unity's == makes a destroyed object compare equal to null, so this checks that the
		// controller was destroyed.
		Assert.True(pan == null);
		var after = Food(new Vector3(0.3f, 0.02f, 0)); // the pan gone, it places nothing
		// With no pan, SolveSpawnPoint must return the food's x and y unchanged.
		Assert.Equal(new Vector2(0.3f, 0.02f), ej.SolveSpawnPoint(after.Object, true));
		NoErrors();
	}

	// A food put down on two others moves by the mean of the pushes off each.
	[Fact]
	public void PanSpawnPointAveragesThePushesOffTheFoodsItOverlaps()
	{
		Pan();
		Food(new Vector3(-0.02f, 0, 0));
		Food(new Vector3(0, -0.02f, 0));
		// Two foods sit 0.02 left of and 0.02 below the origin, and the third, put at the origin,
		// must land within 1e-4 of (0.02, 0.02).
		var p = ej.SolveSpawnPoint(Food(Vector3.zero).Object, true);
		Assert.True((p - new Vector2(0.02f, 0.02f)).magnitude < 1e-4f, p.x + ", " + p.y);
	}

	static NambiJojulja Pot()
	{
		Rig();
		var pot = gigu.gameObject.AddComponent<NambiJojulja>();
		pot.tool = gigu.transform;
		pot.CookingEffect = GiguHyogwa.BOILING;
		pot.tgcolor = new Color(0.6f, 0.8f, 1f, 1f);
		pot.boilingAudio = new SoriJeryo(pot.gameObject.AddComponent<AudioSource>());
		var water = Add<BoilWater>("water");
		water.gameObject.AddComponent<MeshFilter>().sharedMesh = Box(0.1f);
		water.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		water.MaxWaveHeight = 0.001f;
		Host.RunFrames(1);
		return pot;
	}

	[Fact]
	public void PotBoilsSunkFoodThatBobsAndTheWaterTakesTheLiquidColour()
	{
		var pot = Pot();
		// The food starts at y 0.45. Five frames later the pot must report isButtonPshd and the
		// food must carry NambiEumsik.
		var food = Food(new Vector3(0, 0.45f, 0));
		Host.RunFrames(5);
		Assert.True(pot.isButtonPshd);
		Assert.NotNull(food.Object.GetComponent<NambiEumsik>());
		food.Object.drag.ReleaseTouch(false);
		var liquid = Liquid(Vector3.zero);
		Host.RunSeconds(2f);
		Assert.Equal(1f, pot.BoilingPercentage);
		float lo = 1f, hi = 0f;
		// RunFrames sits in the loop's increment, so the first sample is read before the loop's
		// first frame. Over 180 frames, hi must lie in 0.34..0.38 and lo at least 0.005 below hi,
		// so the food has dropped from 0.45 and is still moving up and down.
		for (int i = 0; i < 180; i++, Host.RunFrames(1))
		{
			lo = Math.Min(lo, food.Object.transform.position.y);
			hi = Math.Max(hi, food.Object.transform.position.y);
		}
		Assert.InRange(lo, 0.34f, hi - 0.005f);
		Assert.InRange(hi, 0.34f, 0.38f);
		Assert.InRange(food.Boiled, 0.49f, 0.52f);
		Assert.InRange(liquid.Boiled, 0.45f, 0.52f);
		// The second table liquid must carry exactly the poured liquid's colour.
		Assert.Equal(liquid.LiquidColor, ej.tableLiquidFood[1].LiquidColor);
		// The water material's colour must end up near tgcolor, (0.6, 0.8, 1, 1).
		Near(pot.tgcolor, Object.FindObjectOfType<BoilWater>().GetComponent<Renderer>().material.color);
		gigu.DestroyTool();
		Host.RunFrames(1);
		Assert.True(pot == null);
		NoErrors();
	}

	static ObeunJojulja Oven()
	{
		Rig();
		var smoke = new GameObject("smoke");
		smoke.AddComponent<ParticleSystem>();
		Object.FindObjectOfType<ParticleHub>().OvenFoodSmoke = smoke.AddComponent<ParticleEffect>();
		Host.MakePrefab(smoke);
		var oven = gigu.gameObject.AddComponent<ObeunJojulja>();
		// One box collider is used as both the hatch collider and the body collider.
		oven.HatchCollider = oven.BodyCollider = oven.gameObject.AddComponent<BoxCollider>();
		oven.Hatch = new GameObject("hatch").transform;
		oven.ObeunPan = new GameObject("ovenPan").transform;
		oven.ovenBody = Add<MeshRenderer>("body").transform;
		var liquid = Go("ovenLiquid", typeof(LiquidFoodGameObject), typeof(LiquidDrag));
		var surface = Add<ObeunWater>("surface");
		var skin = surface.gameObject.AddComponent<SkinnedMeshRenderer>();
		skin.sharedMesh = Box(0.05f);
		skin.sharedMaterial = Mat();
		surface.topBone = surface.transform;
		surface.transform.SetParent(liquid.transform);
		Host.MakePrefab(liquid);
		gigu.liquid = liquid;
		Host.RunFrames(1);
		return oven;
	}

	[Fact]
	public void OvenTapClosesDoorBakesAndDeformsFoodWithSmokeThenOpens()
	{
		var oven = Oven();
		var food = Food(new Vector3(0, 0.02f, 0));
		var liquid = Liquid(Vector3.zero);
		Host.RunSeconds(1f);
		// The hatch's local y angle reads 78..79 while the door is open and 0..2 once it is shut.
		Assert.InRange(oven.Hatch.localEulerAngles.y, 78f, 79f);
		// This is the food's width before baking, and after baking the width must exceed 1.2 times
		// it.
		float size = food.rootAABBSize.x;
		Tap(new Vector2(640, 360));
		Host.RunSeconds(1.6f);
		Assert.True(oven.isClosed);
		Assert.InRange(oven.Hatch.localEulerAngles.y, 0f, 2f);
		var smoke = Object.FindObjectOfType<ParticleHub>().OvenFoodSmoke;
		Assert.True(smoke.GetComponent<ParticleSystem>().isPlaying);
		// The food is held to FreezePositionZ while the door is shut. Six seconds after the door
		// opens, the constraint must be back to None.
		Assert.Equal(RigidbodyConstraints.FreezePositionZ, food.Object.GetComponent<Rigidbody>().constraints);
		Host.RunSeconds(5f);
		Assert.False(oven.isClosed);
		// The door is shut from about 1.6 s after the tap until the 5 s run ends, and by then
		// Baked must be about 1 for both the food and the liquid.
		Assert.InRange(food.Baked, 0.98f, 1.02f);
		Assert.True(food.rootAABBSize.x > size * 1.2f);
		Assert.InRange(liquid.Baked, 0.98f, 1.02f);
		Host.RunSeconds(1f);
		Assert.InRange(oven.Hatch.localEulerAngles.y, 78f, 79f);
		Host.RunSeconds(6f);
		Assert.Equal(RigidbodyConstraints.None, food.Object.GetComponent<Rigidbody>().constraints);
		Near(liquid.LiquidBakedColor, liquid.Object.GetComponentInChildren<Renderer>().material.color);
		NoErrors();
	}

	static GasRangeJojulja Range()
	{
		Rig();
		var tray = new GameObject("bottomTray").AddComponent<BottomSunbanJojulja>();
		tray.enabled = false;
		// One items object fills all three item slots.
		tray.inkItems = tray.tulItems = tray.packageItems = new GameObject("items");
		var gas = gigu.gameObject.AddComponent<GasRangeJojulja>();
		gas.mxBowl = Add<MixerBowlController>("bowl");
		gas.mxBowl.mixtureMesh = Box(0.05f);
		gas.mxBowl.gameObject.AddComponent<BoxCollider>();
		gas.Bw = Add<BowlMixture>("mixture");
		gas.Bw.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		gas.button = new GameObject("knob");
		// The knob sits at x 0.15 with a 0.05 box, and the test taps its projected screen point.
		gas.button.transform.position = new Vector3(0.15f, 0, 0);
		var wheel = gas.button.AddComponent<BoxCollider>();
		wheel.size = Vector3.one * 0.05f;
		gas.WheelCollider = wheel;
		gas.emptyTex = new Texture();
		gas.mainTex = new Texture();
		gas.nambiSmoke = Add<ParticleSystem>("smoke");
		gas.fireImg = new GameObject("fire");
		gas.fireImg.SetActive(false);
		Host.RunFrames(1);
		return gas;
	}

	[Fact]
	public void GasRangeKnobHeatsAndFoldsTheIngredientsIntoTheBowl()
	{
		var gas = Range();
		var food = Food(new Vector3(0, 0.02f, 0));
		// Fryed is set to 0.4 directly, and the bowl's result must later show about 0.2, half of
		// it.
		food.RootApplyToolEffect(0.4f, GiguHyogwa.FRYING);
		var liquid = Liquid(Vector3.zero);
		// The expected mix is the plain mean of the two colours. For example, red channels of 1.0
		// and 0.9 give 0.95.
		Color mix = (food.GetLiquidColor() + liquid.GetColor()) / 2f;
		// The implicit Vector3-to-Vector2 conversion keeps the screen x and y and drops the depth.
		Vector2 knob = Camera.main.WorldToScreenPoint(gas.button.transform.position);
		Tap(knob);
		Host.RunSeconds(4f);
		// At four seconds the range must be Mixing, with fire, smoke and the mixture renderer on,
		// and the food still on the table. At 5.1 seconds it must be back to Default, the food and
		// liquid objects must be gone, and the bowl's Instance must be the only table liquid.
		Assert.Equal(GasRangeJojulja.State.Mixing, gas.state);
		Assert.True(gas.fireImg.activeSelf && gas.nambiSmoke.isPlaying && gas.Bw.GetComponent<Renderer>().enabled);
		Assert.Single(ej.tableFood);
		Host.RunSeconds(1.1f);
		Assert.Equal(GasRangeJojulja.State.Default, gas.state);
		Assert.False(gas.fireImg.activeSelf || gas.nambiSmoke.isPlaying);
		Assert.Empty(ej.tableFood);
		Assert.Null(food.Object);
		Assert.Null(liquid.Object);
		Assert.Equal(new[] { gas.mxBowl.Instance }, ej.tableLiquidFood);
		Near(mix, gas.mxBowl.Instance.LiquidColor);
		Assert.InRange(gas.mxBowl.Instance.Fryed, 0.19f, 0.21f);
		NoErrors();
	}

	// A pack on the table has no food object, nor has a liquid the pot adds: the pan and the pot skip them and cook what follows.
	[Fact]
	public void PanAndPotCookFoodLyingAfterAPack()
	{
		// Each pass calls Rig again, first for the pan (tool 0) and then for the pot (tool 1), and
		// runs the same checks.
		for (int tool = 0; tool < 2; tool++)
		{
			if (tool == 0) Pan(); else Pot();
			var pack = Food(new Vector3(0.05f, 0.02f, 0), "CreatePack");
			var food = Food(new Vector3(0, 0.02f, 0));
			Call("addTableLiquid", new LiquidFoodInstance(Color.white)); // a liquid with no object, as the pot adds
			var liquid = Liquid(Vector3.zero);
			Host.RunSeconds(1f);
			Assert.Null(pack.Object);
			// One second must give about 0.1, the same rate the five-second pan test sees as 0.5.
			Assert.InRange(tool == 0 ? food.Fryed : food.Boiled, 0.09f, 0.11f);
			Assert.InRange(tool == 0 ? liquid.Fryed : liquid.Boiled, 0.09f, 0.11f);
			NoErrors();
		}
	}

	// A tap on the shut door opens it at once: baking stops short.
	[Fact]
	public void OvenTapOnTheShutDoorOpensItAndStopsBaking()
	{
		var oven = Oven();
		var food = Food(Vector3.zero);
		// The first tap starts closing the door, and 2.5 s later the door is shut. The second tap
		// opens it, so Baked stops near 0.2 instead of reaching 1.
		for (int i = 0; i < 2; i++)
		{
			Tap(new Vector2(640, 360));
			Host.RunSeconds(2.5f);
		}
		Assert.False(oven.isClosed);
		Assert.InRange(oven.Hatch.localEulerAngles.y, 78f, 79f);
		Assert.InRange(food.Baked, 0.18f, 0.22f);
		NoErrors();
	}
}
