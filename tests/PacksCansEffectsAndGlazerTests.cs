/*
 * Builds small kitchen scenes in code and drives them with scripted touches. It checks that
 * ingredient packs and cans dragged over a bowl or the melting pot empty into it, that particle
 * effects and the wire follow what they are given, and that the glazer's levers and slide turn the
 * carousel and colour the donut beneath. Kitchen resets Host and sets up the shared managers, tray
 * and tool before a test adds its own pieces. Press, Drag and Release then feed finger positions
 * to Host one frame at a time. Each test points standard error at a fresh err first, and NoErrors
 * at the end requires it to still be empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Ingredient packs, cans, effects, glazer.
public class PacksCansEffectsAndGlazerTests
{
	/// <summary>
	/// Standard error for the current test; Kitchen and the effects test replace it, so NoErrors
	/// sees only what was written since that test began.
	/// </summary>
	static StringWriter err;

	/// <summary>
	/// Parent is assigned before position, so pos is a world position even under a moved parent;
	/// the nested helpers such as Donut rely on this when they stack several objects at one point.
	/// </summary>
	static GameObject Go(string name, Vector3 pos, Transform parent = null)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = pos;
		return go;
	}

	static Material Mat() { return new Material(Shader.Find("Diffuse")); }

	/// <summary>
	/// Adds an Animation holding one half-second clip under the given name, so code that looks a
	/// clip up by that name finds it.
	/// </summary>
	static void Clips(GameObject go, string name) { go.AddComponent<Animation>().AddClip(new AnimationClip { length = 0.5f }, name); }

	/// <summary>
	/// Reaches public or non-public instance methods by name, so tests can drive
	/// CreateFoodInstance, CreatePack and CreateCan directly; an absent name gives a null
	/// MethodInfo and the Invoke then throws, and an overloaded name makes GetMethod throw an
	/// ambiguity error.
	/// </summary>
	static object Call(object o, string name, params object[] args)
	{
		return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
	}

	static GameObject Prefab(GameObject go) { Host.MakePrefab(go); return go; }

	/// <summary>
	/// The captured text is also the failure message, so a failing test shows what was written.
	/// </summary>
	static void NoErrors() { Assert.True(err.ToString() == "", err.ToString()); }

	/// <summary>
	/// Display and hull share one Grid(2, 0.01f), a single square 0.02 wide; spawn, when given,
	/// becomes spawnInstance, which the can test uses for the pieces it drops.
	/// </summary>
	static EumsikBoksa Blueprint(string name, EumsikBoksa spawn = null)
	{
		var bp = Prefab(Go(name, Vector3.zero)).AddComponent<EumsikBoksa>();
		bp.DisplayMesh = bp.HullMesh = Grid(2, 0.01f);
		bp.spawnInstance = spawn;
		return bp;
	}

	// What every tool scene sits in: cameras, touch, sound, the food manager with a piece prefab, the side tray, and the tool.
	static EumsikJojulja Kitchen()
	{
		Host.Reset();
		// Swapped in before any component is added, so errors from Awake or Start also land in
		// err.
		Console.SetError(err = new StringWriter());
		var cam = Go("Main Camera", new Vector3(0, 1, -1));
		cam.tag = "MainCamera";
		// Pitched 45 degrees down from (0, 1, -1), the camera's centre line meets the table plane
		// y = 0 at the origin, which is where the pour tests expect a pack dragged to Centre to
		// end up.
		cam.transform.rotation = Quaternion.Euler(45, 0, 0);
		cam.AddComponent<Camera>();
		cam.AddComponent<GameCamera>();
		Go("trayCam", new Vector3(0, -10, -1)).AddComponent<Camera>().gameObject.AddComponent<SunbanCamera>();
		var sys = Go("sys", Vector3.zero);
		sys.AddComponent<TouchSystem>();
		sys.AddComponent<SceneLoader>();
		sys.AddComponent<SoriJojulja>();
		var sori = sys.AddComponent<PicaSoriJungsim>();
		// Every public field of the sound bank gets a value: fields typed SoriHyogwa a new
		// SoriHyogwa, every other field a SoriBanbok, which SetValue rejects if the field cannot
		// hold it.
		foreach (FieldInfo f in typeof(PicaSoriJungsim).GetFields())
			f.SetValue(sori, f.FieldType == typeof(SoriHyogwa) ? new SoriHyogwa() : (object)new SoriBanbok());
		// Bystanders tested elsewhere: present for the tools' Start, not running.
		var gui = sys.AddComponent<GuiJojulja>();
		var bottom = sys.AddComponent<BottomSunbanJojulja>();
		var tbb = Go("trayBottomButton", Vector3.zero).AddComponent<TrayBottomButton>();
		// The chained assignment disables all four components at once.
		sys.AddComponent<GiguLoader>().enabled = gui.enabled = bottom.enabled = tbb.enabled = false;
		// One shared object fills all four item slots.
		bottom.inkItems = bottom.tulItems = bottom.packageItems = tbb.inkMark = Go("items", Vector3.zero);
		gui.trayBottomButton = tbb.gameObject;
		// Tray and its camera both sit at y = -10, out of the main camera's way.
		var tray = Go("tray", new Vector3(0, -10, 0));
		var sunban = tray.AddComponent<SunbanJojulja>();
		sunban.TrayShelf = Go("shelf", tray.transform.position, tray.transform).transform;
		sunban.PlateHolder = Go("plates", tray.transform.position, tray.transform).transform;
		sunban.TrayCollider = tray.AddComponent<BoxCollider>();
		var food = sys.AddComponent<EumsikJojulja>();
		food.FoodPrefab = Prefab(Go("piece", Vector3.zero));
		foreach (var t in new[] { typeof(MeshCollider), typeof(Rigidbody), typeof(EumsikMulchae), typeof(EumsikKkulGi) })
			food.FoodPrefab.AddComponent(t);
		food.FoodFrontMaterial = food.MixtureMaterial = Mat();
		var tool = Go("tool", Vector3.zero);
		var gigu = tool.AddComponent<GiguJojulja>();
		gigu.tool = gigu.toolGigu = tool.transform;
		// The tool camera starts at the main camera's pose but stays disabled.
		gigu.targetCam = Go("toolCam", cam.transform.position, tool.transform).transform;
		gigu.targetCam.rotation = cam.transform.rotation;
		gigu.targetCam.gameObject.AddComponent<Camera>().enabled = false;
		gigu.spawnPos = Go("spawn", new Vector3(0, 0.1f, 0), tool.transform).transform;
		gigu.toolRadius = 0.2f;
		gigu.foodScale = 1f;
		return food;
	}

	// The tray hands its touch to the spawned food (SunbanJijum.Spawn*Food): catch the finger's MTouch as the tray does.
	static MTouch Press(Vector2 p)
	{
		// A temporary handler at TRAY_ITEMS priority keeps the first MTouch delivered during one
		// frame with finger 0 beginning at p. It is removed before returning, so later frames
		// reach only the code under test. Returns null if no touch arrived that frame.
		MTouch caught = null;
		TouchSystem.OnTouchDelegate grab = ts => { if (caught == null && ts.Count > 0) caught = ts[0]; };
		TouchSystem.Instance.AddTouchDelegate(grab, TouchWoosun.TRAY_ITEMS);
		Host.SetTouches(Host.Touch(0, p, TouchPhase.Began));
		Host.RunFrames(1);
		TouchSystem.Instance.RemoveTouchDelegate(grab);
		return caught;
	}

	// Finger held.Length moves while the held fingers stay.
	static void Drag(Vector2 from, Vector2 to, params Touch[] held)
	{
		// Twenty frames, each placing finger held.Length at Lerp(from, to, i / 20), so frame 10 is
		// halfway and frame 20 lands exactly on to. The fingers in held are sent unchanged every
		// frame, which keeps their touches alive.
		for (int i = 1; i <= 20; i++)
		{
			Host.SetTouches(held.Append(Host.Touch(held.Length, Vector2.Lerp(from, to, i / 20f), TouchPhase.Moved)).ToArray());
			Host.RunFrames(1);
		}
	}

	static void Release(Vector2 at)
	{
		// Always ends finger 0, then clears the touch list so the following frame has no fingers
		// at all.
		Host.SetTouches(Host.Touch(0, at, TouchPhase.Ended));
		Host.RunFrames(1);
		Host.SetTouches();
	}

	static Vector2 Centre = new Vector2(640, 360);

	static MixerBowlController Bowl(Vector3 pos)
	{
		// The tests count the children of mixtureHolder to see what landed in the bowl.
		var mx = Go("bowl", pos).AddComponent<MixerBowlController>();
		mx.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.1f, 0.2f);
		mx.mixtureHolder = Go("holder", pos, mx.transform);
		mx.mixtureMesh = Grid(2, 0.05f);
		return mx;
	}

	// A bowl-liquid prefab: an Animation with the clip and child 0 with a SkinnedMeshRenderer (and a MilkWater for milk).
	static GameObject BowlMesh(string name, string clip, bool milk = false)
	{
		var go = Prefab(Go(name, Vector3.zero));
		Clips(go, clip);
		var skin = Go("mesh", Vector3.zero, go.transform);
		skin.AddComponent<SkinnedMeshRenderer>().sharedMesh = Grid(2, 0.05f);
		skin.GetComponent<Renderer>().sharedMaterial = Mat();
		// Only milk gets LiquidFoodGameObject and MilkWater, which the pack test later finds in
		// the range's bowl.
		if (milk)
		{
			go.AddComponent<LiquidFoodGameObject>();
			skin.AddComponent<MilkWater>();
		}
		return go;
	}

	static GameObject PackPrefab(GameObject flourMix, GameObject flow, GameObject milk, GameObject egg)
	{
		// All three pack kinds in the pack test use this one prefab; its flow point sits 0.05
		// above the pack.
		var go = Prefab(Go("pack", Vector3.zero));
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		go.AddComponent<BoxCollider>();
		Clips(go, "flourPack_flow_v01");
		var pack = go.AddComponent<PackedFoodGameObject>();
		go.AddComponent<PackFoodDrag>();
		pack.Flourmixture = flourMix;
		pack.FlourmixtureFlow = flow;
		pack.FlourmixtureFlowPoint = Go("flowPoint", new Vector3(0, 0.05f, 0), go.transform);
		pack.Milkmesh = milk;
		pack.EggMesh = egg;
		return go;
	}

	[Fact]
	public void PacksPourLiquidAndDryIntoTheBowlAndTheEggIntoTheMixerBowl()
	{
		var food = Kitchen();
		// The range is built inactive and switched on only after its knob, wheel collider and bowl
		// are assigned, so its startup code sees them filled in.
		var range = Go("gasRange", new Vector3(0.5f, 0, 0));
		range.SetActive(false);
		var gas = range.AddComponent<GasRangeJojulja>();
		gas.button = Go("knob", new Vector3(0.5f, 0, 0), range.transform);
		gas.WheelCollider = gas.button.AddComponent<BoxCollider>();
		((BoxCollider)gas.WheelCollider).size = Vector3.one * 0.05f;
		// The range's bowl and the mixer's bowl sit 0.1 apart along z, either side of the origin.
		gas.mxBowl = Bowl(new Vector3(0, 0, 0.05f));
		range.SetActive(true);
		var mixer = Go("mixer", Vector3.zero).AddComponent<MixerController>();
		mixer.mxBowl = Bowl(new Vector3(0, 0, -0.05f));
		var flow = Prefab(Go("flow", Vector3.zero));
		flow.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		GameObject flour = BowlMesh("flour", "flow"), milk = BowlMesh("milk", "flow", true), eggMesh = BowlMesh("eggMesh", "fall");
		food.PackPrefab = food.MilkPackPrefab = food.EggPackPrefab = PackPrefab(flour, flow, milk, eggMesh);
		food.eggPrefab = Prefab(Go("egg", Vector3.zero));
		Clips(food.eggPrefab, "OpenEgg");
		var milkBp = Blueprint("milk");
		milkBp.isPack = milkBp.isLiquidPack = true;
		milkBp.LiquidColor = new Color(1f, 0.9f, 0.8f, 1f);
		var flourBp = Blueprint("flour");
		flourBp.isPack = true;
		var eggBp = Blueprint("egg");
		eggBp.isPack = true;
		eggBp.Type = EumsikJongryu.EGG;
		// One frame lets every Start run before any pack is made.
		Host.RunFrames(1);

		var poured = new List<EumsikGakChae>();
		// Milk, flour and egg in turn. Each pack is created under a finger at (900, 500) and
		// dragged to Centre, where it must sit within 0.061 of the origin across the table. It is
		// then released and given 1.3 seconds, after which its packedObject must be gone.
		foreach (EumsikBoksa bp in new[] { milkBp, flourBp, eggBp })
		{
			var touch = Press(new Vector2(900, 500));
			var inst = (EumsikGakChae)Call(food, "CreateFoodInstance", bp);
			Call(food, "CreatePack", inst, touch, new Vector3(0.3f, 0.05f, 0.2f), Quaternion.identity, false, false, 10);
			Drag(new Vector2(900, 500), Centre);
			Vector3 p = inst.packedObject.transform.position;
			Assert.InRange(new Vector2(p.x, p.z).magnitude, 0f, 0.061f);
			Release(Centre);
			Host.RunSeconds(1.3f);
			Assert.True(inst.packedObject == null);
			poured.Add(inst);
		}

		// Milk and flour are in the range's bowl (the milk as a bowl liquid of its colour), the egg in the mixer's.
		var milkInBowl = gas.mxBowl.mixtureHolder.transform.GetChild(0).GetComponent<LiquidFoodGameObject>();
		Assert.Equal(milkBp.LiquidColor, milkInBowl.Instance.GetColor());
		Assert.Same(milkInBowl, milkInBowl.Instance.Object);
		Assert.Equal(new[] { milkInBowl.Instance }, gas.bowlLqdGrp);
		// Two children in the range's bowl (milk and flour) and one in the mixer's (the egg), with
		// the mixer's alert raised.
		Assert.Equal(2, gas.mxBowl.mixtureHolder.transform.childCount);
		Assert.Equal(1, mixer.mxBowl.mixtureHolder.transform.childCount);
		Assert.True(mixer.alertOn);
		Assert.Contains(poured[1], food.tableFood);
		Assert.Contains(poured[2], food.tableFood);
		UnityEngine.Object.Destroy(GiguJojulja.Instance.gameObject);	// a pack dragged where no tool is
		// With the tool destroyed, a flour pack is dragged again; the only requirement is that
		// nothing is written to standard error.
		var held = Press(new Vector2(900, 500));
		Call(food, "CreatePack", (EumsikGakChae)Call(food, "CreateFoodInstance", flourBp), held, Vector3.zero, Quaternion.identity, false, false, 10);
		Drag(new Vector2(900, 500), Centre);
		NoErrors();
	}

	[Fact]
	public void CanReleasedOverTheMeltingPotDrops20Pieces()
	{
		var food = Kitchen();
		var holder = Go("melted", Vector3.zero);
		Go("melting", Vector3.zero).AddComponent<MeltingJojulja>().spawnHolder = holder.transform;
		var can = Prefab(Go("can", Vector3.zero));
		can.AddComponent<MeshFilter>();
		can.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		can.AddComponent<BoxCollider>();
		Clips(can, "Can_flow_v01");
		can.AddComponent<CanFoodGameObject>();
		can.AddComponent<CanFoodDrag>();
		food.CanPackPrefab = can;
		// The can's blueprint carries a piece blueprint as spawnInstance.
		var bp = Blueprint("chocoCan", Blueprint("chocoPiece"));
		bp.isCan = true;
		Host.RunFrames(1);

		var touch = Press(new Vector2(900, 500));
		var inst = (EumsikGakChae)Call(food, "CreateFoodInstance", bp);
		Call(food, "CreateCan", inst, touch, new Vector3(0.3f, 0.05f, 0.2f), Quaternion.identity, false, false, 10);
		Drag(new Vector2(900, 500), Centre);
		Vector3 p = inst.canObject.transform.position;
		// A can dragged to Centre must end within 0.101 of the origin across the table.
		Assert.InRange(new Vector2(p.x, p.z).magnitude, 0f, 0.101f);
		Release(Centre);
		Host.RunSeconds(1.2f);

		Assert.True(inst.canObject == null);
		// After release and 1.2 seconds, the can must be gone and 20 pieces must be under
		// spawnHolder. Each piece must carry MeltingEumsik and sit on layer 13, and tableFood must
		// list 20 entries that do not include the can's own instance.
		Assert.Equal(20, holder.transform.childCount);
		Assert.All(holder.GetComponentsInChildren<EumsikMulchae>(), f => Assert.True(f.GetComponent<MeltingEumsik>() && f.gameObject.layer == 13));
		Assert.Equal(20, food.tableFood.Count);
		Assert.DoesNotContain(inst, food.tableFood);
		// A later drag with no tool present must write nothing to standard error, as with the
		// packs.
		UnityEngine.Object.Destroy(GiguJojulja.Instance.gameObject);	// a can dragged where no tool is
		var held = Press(new Vector2(900, 500));
		Call(food, "CreateCan", (EumsikGakChae)Call(food, "CreateFoodInstance", bp), held, Vector3.zero, Quaternion.identity, false, false, 10);
		Drag(new Vector2(900, 500), Centre);
		NoErrors();
	}

	/// <summary>
	/// A prefab ParticleEffect with one ParticleSystem on the root and another on a child.
	/// </summary>
	static ParticleEffect Effect(string name)
	{
		var go = Prefab(Go(name, Vector3.zero));
		go.AddComponent<ParticleSystem>();
		Go("sub", Vector3.zero, go.transform).AddComponent<ParticleSystem>();
		return go.AddComponent<ParticleEffect>();
	}

	[Fact]
	public void EffectsFireWhereAskedNoiseMovesParticlesAndTheWireSpansItsPoints()
	{
		// This test needs no kitchen, so it resets Host and captures standard error itself.
		Host.Reset();
		Console.SetError(err = new StringWriter());
		var hub = Go("hub", Vector3.zero).AddComponent<ParticleHub>();
		hub.domaCutparticle = Effect("cut");
		hub.OvenFoodSmoke = Effect("smoke");
		var noise = hub.OvenFoodSmoke.gameObject.AddComponent<ParticleNoiseVelocity>();
		noise.offsetSpeed = noise.noiseMultScale = noise.noiseMapScale = 1f;
		Host.RunFrames(1);

		var red = new Color(1f, 0.2f, 0.2f, 1f);
		// The effect field is passed by ref, so the checks read it back through
		// hub.domaCutparticle rather than the object Effect returned.
		hub.FireEffect(ref hub.domaCutparticle, new Vector3(1, 2, 3), red);
		Host.RunFrames(2);
		var cut = hub.domaCutparticle.GetComponent<ParticleSystem>();
		Assert.Equal(new Vector3(1, 2, 3), cut.transform.position);
		Assert.True(cut.isPlaying);
		Assert.Equal(red, cut.startColor);
		// cut was fetched after the first call, so the colour check also requires this second
		// overload to reuse that same particle system.
		hub.FireEffect(ref hub.domaCutparticle, Vector3.zero, Quaternion.identity, Color.blue);
		Host.RunFrames(2);
		Assert.Equal(Color.blue, cut.startColor);

		var at = new Vector3(0, 1, 0);
		// Asks for 8 smoke particles at (0, 1, 0). Ten frames later exactly 8 must exist, all
		// within 1e-4 of that height yet more than 0.01 from the point, and the first two must
		// have different velocities.
		hub.FireEffect(ref hub.OvenFoodSmoke, at, 8);
		var smoke = hub.OvenFoodSmoke.GetComponent<ParticleSystem>();
		Host.RunFrames(10);
		var parts = new ParticleSystem.Particle[8];
		Assert.Equal(8, smoke.GetParticles(parts));
		Assert.All(parts, q => Assert.True(Mathf.Abs(q.position.y - at.y) < 1e-4f && (q.position - at).magnitude > 0.01f));
		Assert.NotEqual(parts[0].velocity, parts[1].velocity);

		// For nozzle (1, 1, 0.5) and pump (-1, 2, 0.5) the span is (-2, 1, 0), about (-0.894,
		// 0.447, 0) normalised. The wire must sit on the nozzle with its local left axis along
		// that direction.
		Transform a = Go("nozzle", new Vector3(1, 1, 0.5f)).transform, b = Go("pump", new Vector3(-1, 2, 0.5f)).transform;
		var wire = Go("wire", Vector3.zero).AddComponent<WireFollow>();
		wire.target = a;
		wire.targetB = b;
		Host.RunFrames(2);
		Assert.Equal(a.position, wire.transform.position);
		Assert.True((wire.transform.rotation * Vector3.left - (b.position - a.position).normalized).magnitude < 1e-4f);
		NoErrors();
	}

	// An n x n vertex grid over +-h in x and z, facing up, with white vertex colours.
	static Mesh Grid(int n, float h)
	{
		var v = new Vector3[n * n];
		var c = new Color32[n * n];
		var t = new List<int>();
		for (int i = 0; i < n; i++)
			for (int j = 0; j < n; j++)
			{
				// Vertex (i, j) is at x = -h + 2h*j/(n-1) and z = -h + 2h*i/(n-1), so n must be at
				// least 2. With n = 5 and h = 0.04 the vertices are 0.02 apart, and index 12 (i =
				// 2, j = 2) is the centre the glazer test reads; with n = 3, index 4 is the
				// centre.
				v[i * n + j] = new Vector3(-h + 2 * h * j / (n - 1), 0, -h + 2 * h * i / (n - 1));
				c[i * n + j] = new Color32(255, 255, 255, 255);
				// Each cell adds two triangles sharing the diagonal from (i-1, j-1) to (i, j),
				// giving 2(n-1)^2 triangles: 2 for n = 2, 32 for n = 5.
				if (i > 0 && j > 0) t.AddRange(new[] { (i - 1) * n + j - 1, i * n + j - 1, i * n + j, (i - 1) * n + j - 1, i * n + j, (i - 1) * n + j });
			}
		var m = new Mesh { vertices = v, triangles = t.ToArray(), colors32 = c };
		m.RecalculateNormals();
		return m;
	}

	static BoxCollider Handle(string name, Vector3 pos)
	{
		var box = Go(name, pos).AddComponent<BoxCollider>();
		box.size = Vector3.one * 0.05f;
		return box;
	}

	// A donut holder on the carousel: holder / slot / donut / glaze mesh.
	static MeshFilter Donut(Transform carousel, Vector3 pos)
	{
		var holder = Go("holder", pos, carousel);
		holder.AddComponent<GlazingHolder>();
		holder.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.02f, 0.1f);
		// Chain is holder, slot, donut, glaze, with the glaze 0.01 above; its MeshCollider uses
		// the same mesh whose vertex colours the test reads back.
		var donut = Go("donut", pos, Go("slot", pos, holder.transform).transform);
		var glaze = Go("glaze", pos + new Vector3(0, 0.01f, 0), donut.transform);
		var mf = glaze.AddComponent<MeshFilter>();
		mf.sharedMesh = Grid(5, 0.04f);
		glaze.AddComponent<MeshCollider>().sharedMesh = mf.sharedMesh;
		return mf;
	}

	// Presses the handle and drags the finger down the screen to height y.
	static Touch Pull(Collider handle, float y, params Touch[] held)
	{
		// The new finger takes index held.Length, so fingers already down keep theirs. The
		// returned Stationary touch at the end point lets a later Pull pass it in held to keep
		// that finger down.
		Vector2 p = Camera.main.WorldToScreenPoint(handle.transform.position);
		Host.SetTouches(held.Append(Host.Touch(held.Length, p, TouchPhase.Began)).ToArray());
		Host.RunFrames(1);
		Drag(p, new Vector2(p.x, y), held);
		return Host.Touch(held.Length, new Vector2(p.x, y), TouchPhase.Stationary);
	}

	[Fact]
	public void LeversTurnTheCarouselAndTheSlideGlazesTheDonutUnderIt()
	{
		Kitchen();
		var glazer = Go("glazer", Vector3.zero);
		// Inactive until every reference is set, so the controller's startup code finds them.
		glazer.SetActive(false);
		var gl = glazer.AddComponent<GlazingController>();
		gl.JoyStickCollider = Handle("leverA", new Vector3(-0.3f, 0, 0));
		gl.JoyStickBCollider = Handle("leverB", new Vector3(0.3f, 0, 0));
		gl.glazingSlideCol = Handle("slide", new Vector3(0.15f, 0, 0.4f));
		gl.joyStick = gl.joyStickHeader = gl.JoyStickCollider.gameObject;
		gl.joyStickB = gl.joyStickBHeader = gl.JoyStickBCollider.gameObject;
		gl.glazingSlideGeo = gl.glazingSlideCol.gameObject;
		gl.glazerGeo = Go("glazerHead", new Vector3(0, 0.1f, 0));
		gl.glazingLqdObj = Go("column", new Vector3(0, 0.08f, 0));
		var column = Go("columnMesh", new Vector3(0, 0.08f, 0), gl.glazingLqdObj.transform);
		column.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		Mesh columnMesh = Grid(3, 0.01f);
		column.AddComponent<MeshFilter>().sharedMesh = columnMesh;
		var wave = column.AddComponent<GlazerLqd>();
		wave.res = 10f;
		wave.MaxWaveHeight = 0.002f;
		gl.glazingRotGeo = Go("carousel", new Vector3(0, 0, 0.1f));
		gl.glazingRotGeo.transform.rotation = Quaternion.Euler(0, 0, 5); // a carousel model with a tilt
		// Donuts at z = 0 and z = 0.2 sit 0.1 either side of the carousel centre at z = 0.1, so a
		// half turn about y moves the second donut to z = 0, under the column at the origin.
		MeshFilter first = Donut(gl.glazingRotGeo.transform, Vector3.zero), second = Donut(gl.glazingRotGeo.transform, new Vector3(0, 0, 0.2f));
		gl.rayPointB = Go("rayB", new Vector3(0, -0.03f, 0)).transform;
		gl.glazingRayPointList = new List<Transform> { Go("ray", new Vector3(0, 0.1f, 0)).transform };
		gl.curColor = new Color(0.6f, 0.3f, 0.1f, 1f);
		glazer.SetActive(true);
		Host.RunFrames(1);

		// Each lever is pulled down to screen y 30, released and given 2 seconds. After both, the
		// y angle must read 180 with the 5-degree tilt kept, which puts the second donut under the
		// column.
		foreach (Collider lever in new[] { gl.JoyStickCollider, gl.JoyStickBCollider })
		{
			Pull(lever, 30);
			Release(Vector2.zero);
			Host.RunSeconds(2f);
		}
		Assert.Equal(180f, gl.glazingRotGeo.transform.localEulerAngles.y, 1);
		Assert.Equal(5f, gl.glazingRotGeo.transform.localEulerAngles.z, 1);

		// Vertex 4 is the centre of the 3 x 3 column mesh; its resting position is kept to compare
		// after the slide is pulled.
		Vector3[] still = columnMesh.vertices;
		// Slide pulled to screen y 0 and held. The column must stretch above 4 on y, the wave must
		// run at its original height and move the centre vertex, and the head must shift past
		// 0.003 on x.
		Pull(gl.glazingSlideCol, 0);
		Assert.True(gl.glazingLqdObj.transform.localScale.y > 4f);
		Assert.Equal(wave.OriginMaxWaveHeight, wave.MaxWaveHeight);
		Assert.NotEqual(still[4], columnMesh.vertices[4]);
		Assert.True(gl.glazerGeo.transform.localPosition.x > 0.003f);
		// After release and a second, the wave height must be 0. Only the centre vertex of the
		// second donut's glaze (index 12) must take the glaze's red and green. Its corner and
		// every vertex of the first donut must keep green 255.
		Release(Vector2.zero);
		Host.RunSeconds(1f);
		Assert.Equal(0f, wave.MaxWaveHeight);
		Color32 glaze = gl.curColor;
		Color32[] painted = second.sharedMesh.colors32;
		Assert.Equal(glaze.r, painted[12].r);
		Assert.Equal(glaze.g, painted[12].g);
		Assert.Equal(255, painted[0].g);
		Assert.All(first.sharedMesh.colors32, c => Assert.Equal(255, c.g));

		// Lever A turns it while a finger holds the slide, lever B while another holds lever A.
		var slide = Pull(gl.glazingSlideCol, 300);
		var leverA = Pull(gl.JoyStickCollider, 30, slide);
		Pull(gl.JoyStickBCollider, 30, slide, leverA);
		Host.SetTouches(Enumerable.Range(0, 3).Select(i => Host.Touch(i, Vector2.zero, TouchPhase.Ended)).ToArray());
		Host.RunFrames(1);
		Host.SetTouches();
		Host.RunSeconds(2f);
		Assert.Equal(0f, Mathf.DeltaAngle(0f, gl.glazingRotGeo.transform.localEulerAngles.y), 1);
		NoErrors();
	}
}
