/*
 * Builds a bare kitchen with Kitchen, adds one machine per test from plain objects and drives it
 * with screen touches through the static cam. Food calls EumsikJojulja's non-public CreateFood by
 * reflection. Plate and FromTray add the side tray's plate and the press-and-drag that carries its
 * contents onto the tool. The mould test is a chain that must run in order: batter into the jug,
 * pulls into cavities, chilling in the fridge, then the plate and the mixer. cam and ej are
 * rewritten by each Kitchen call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Mixer, batter jug and moulds, chilling fridge, shaker pieces, packaging machine.
public class MixerMouldFridgeAndPackagingTests
{
	static Camera cam;
	static EumsikJojulja ej;

	static GameObject Go(string name, GameObject parent = null, float x = 0f, float y = 0f)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent.transform);
		// Parenting comes first, so x and y are world coordinates on z = 0.
		g.transform.position = new Vector3(x, y, 0f);
		return g;
	}

	static T Add<T>(GameObject g, float size = 0f) where T : Component
	{
		var c = g.AddComponent<T>();
		// A size makes a BoxCollider a cube of that side, and each renderer gets its own Diffuse
		// material so colour checks read a separate material.
		if (c is BoxCollider b) b.size = Vector3.one * size;
		if (c is Renderer r) r.sharedMaterial = new Material(Shader.Find("Diffuse"));
		return c;
	}

	static GameObject Prefab(string name)
	{
		var g = Go(name);
		Add<MeshRenderer>(g);
		Host.MakePrefab(g);
		return g;
	}

	// The kitchen a tool scene is loaded into: camera, touches, sounds, food controller; its HUD, loader and trays stay idle.
	static void Kitchen()
	{
		Host.Reset();
		var c = Go("camera", null, 0f, 0f);
		// The camera sits at z = -1 with default rotation, looking +z at objects placed on z = 0,
		// one unit away.
		c.transform.position = new Vector3(0f, 0f, -1f);
		c.tag = "MainCamera";
		cam = Add<Camera>(c);
		Add<GameCamera>(c);
		Add<SunbanCamera>(c);
		Add<TouchSystem>(Go("touch"));
		Add<GuiJojulja>(Go("gui")).enabled = false;
		Add<GiguLoader>(Go("loader")).enabled = false;
		Add<SunbanJojulja>(Go("tray")).enabled = false;
		var bottom = Add<BottomSunbanJojulja>(Go("bottomTray"));
		bottom.enabled = false;
		bottom.inkItems = Go("ink"); bottom.tulItems = Go("tul"); bottom.packageItems = Go("package");
		Add<SceneLoader>(Go("scene"));
		var snd = Go("sound");
		Add<SoriJojulja>(snd);
		var bank = Add<PicaSoriJungsim>(snd);
		// Every public field of the sound bank gets a new instance from its parameterless
		// constructor; a type without one makes Activator throw.
		foreach (var f in typeof(PicaSoriJungsim).GetFields())
			f.SetValue(bank, Activator.CreateInstance(f.FieldType));
		ej = Add<EumsikJojulja>(Go("food"));
		ej.MixtureMaterial = ej.Liquid = ej.FoodFrontMaterial = new Material(Shader.Find("Food"));
		var fp = Go("foodPrefab");
		Add<MeshCollider>(fp);
		Add<Rigidbody>(fp).useGravity = false; // the stand-in has no floor to rest on
		Add<FSBodyComponent>(fp);
		Add<EumsikMulchae>(fp);
		Add<EumsikKkulGi>(fp);
		Host.MakePrefab(fp);
		ej.FoodPrefab = fp;
		var tool = Add<GiguJojulja>(Go("tool"));
		tool.targetCam = Add<Camera>(Go("toolCam")).transform;
		// The tool camera shares the main camera's position, so both project the same way.
		tool.targetCam.position = c.transform.position;
		tool.tool = tool.toolGigu = tool.spawnPos = tool.transform;
		tool.foodScale = 1f;
	}

	static EumsikBoksa Blueprint(Color liquid)
	{
		var b = Add<EumsikBoksa>(Go("blueprint"));
		b.LiquidColor = liquid;
		return b;
	}

	// As the tray does when food is dropped on the tool.
	static EumsikGakChae Food(EumsikBoksa b, float y = 0f)
	{
		// The tests then read the Object that CreateFood gave this instance.
		var f = new EumsikGakChae(b, 1, true);
		Call("CreateFood", f, null, new Vector3(0f, y, 0f), Quaternion.identity, false, false, 13);
		return f;
	}

	static void Call(string name, params object[] args)
	{
		// Only non-public instance methods are searched; a public or unknown name gives null and
		// fails at Invoke.
		typeof(EumsikJojulja).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ej, args);
	}

	static Vector2 Screen(GameObject g) { return cam.WorldToScreenPoint(g.transform.position); }

	static void Touch(Vector2 p, TouchPhase phase, int frames = 1)
	{
		// The touch stays set after running; Tap and Pull clear it themselves.
		Host.SetTouches(Host.Touch(0, p, phase));
		Host.RunFrames(frames);
	}

	static void Tap(GameObject g)
	{
		Touch(Screen(g), TouchPhase.Began);
		Touch(Screen(g), TouchPhase.Ended);
		Host.SetTouches();
	}

	static void Pull(GameObject g, float px, int frames = 5)
	{
		Vector2 p = Screen(g);
		Touch(p, TouchPhase.Began);
		// Moves the finger px pixels down the screen and holds there for the given frames before
		// release.
		Touch(p + new Vector2(0f, -px), TouchPhase.Moved, frames);
		Touch(p + new Vector2(0f, -px), TouchPhase.Ended);
		Host.SetTouches();
	}

	static void AssertColor(Color want, Color got, float tol)
	{
		// Alpha is ignored; r, g and b must each be within tol.
		Assert.True(Mathf.Abs(want.r - got.r) < tol && Mathf.Abs(want.g - got.g) < tol && Mathf.Abs(want.b - got.b) < tol, "want " + want + " got " + got);
	}

	[Fact]
	public void MixerBlendsFoodIntoCupLiquid()
	{
		Kitchen();
		var m = Go("mixer");
		var jj = Add<JewsergiJojulja>(m);
		// MixLimit, both shake parts and colTransform are one child transform.
		jj.MixLimit = jj.JuiceMachineShakePart = jj.JuiceMachineTopShakePart = jj.colTransform = Go("shake", m).transform;
		var btn = Go("button", m, 0.1f);
		jj.ButtonTransform = btn.transform;
		jj.ButtonCollider = Add<BoxCollider>(btn, 0.04f);
		jj.LidAnimator = Add<Animation>(m);
		// Lid clips last 0.5 s, so 0.6 s after the tap the lid has closed and mixing runs; 2.1 s
		// later the mixer is back to Default.
		jj.LidAnimator.AddClip(new AnimationClip { length = 0.5f }, "JewsergiOpen");
		jj.LidAnimator.AddClip(new AnimationClip { length = 0.5f }, "JewsergiClose");
		jj.jsCup = Add<JewsergiCup>(Go("cup", m));
		jj.jsCup.juiceMesh = new Mesh();
		jj.liquidStream = Add<LiquidStream>(Go("stream", m));
		Add<MeshRenderer>(jj.liquidStream.gameObject);
		jj.cW = Add<CupWater>(Go("juice", jj.jsCup.gameObject));
		var juice = Add<MeshRenderer>(jj.cW.gameObject);
		jj.ShakeParticle = Add<ParticleSystem>(m);
		Host.RunFrames(2);
		var a = Food(Blueprint(Color.red)).Object;
		var b = Food(Blueprint(Color.blue)).Object;
		Host.RunSeconds(1.1f);
		Tap(btn);
		Assert.Equal(JewsergiJojulja.State.ClosingLid, jj.state);
		Host.RunSeconds(0.6f);
		Assert.Equal(JewsergiJojulja.State.Mixing, jj.state);
		Host.RunSeconds(2.1f);
		Assert.Equal(JewsergiJojulja.State.Default, jj.state);
		Assert.Empty(ej.tableFood);
		Assert.True(a == null && b == null);
		// Equal red and blue give (0.5, 0, 0.5). The cup must match within 0.02, the juice
		// renderer within 0.05, and the juice must be nearly full height.
		var mix = new Color(0.5f, 0f, 0.5f, 1f);
		AssertColor(mix, jj.jsCup.Instance.GetColor(), 0.02f);
		Assert.True(juice.enabled && jj.cW.transform.localScale.y > 0.9f);
		AssertColor(mix, juice.material.color, 0.05f);
	}

	// The side tray's plate, beside the tool and seen by the same camera, with the prefabs the tray builds its items from.
	static JubangPlate Plate()
	{
		var tray = Singleton<SunbanJojulja>.Instance;
		// The singleton tray that Kitchen left disabled is enabled here.
		tray.enabled = true;
		tray.TrayShelf = Go("shelf").transform;
		// Holder and plate both sit at (0.6, 0.3); the tray collider is a 0.3 cube on the holder.
		tray.PlateHolder = Go("plates", null, 0.6f, 0.3f).transform;
		tray.TrayCollider = Add<BoxCollider>(tray.PlateHolder.gameObject, 0.3f);
		tray.TrayLiquid = Go("trayLiquidMesh");
		tray.TrayLiquid.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		tray.TrayLiquidFoodPrefab = Prefab("trayLiquid");
		tray.TrayLiquidFoodPrefab.AddComponent<TrayLiquidFood>();
		var mould = Go("trayMould");
		Go("prints", mould);
		Add<BoxCollider>(mould);
		Add<SunbanEumsik>(mould);
		// The mould prefab's first child, prints, is where the test later finds one print per
		// cavity.
		Host.MakePrefab(tray.TrayTulFoodPrefab = mould);
		var plate = Go("plate", tray.PlateHolder.gameObject, 0.6f, 0.3f);
		Add<BoxCollider>(plate, 0.1f);
		return Add<JubangPlate>(plate);
	}

	// Presses the plate until the tray lifts what it holds (SunbanJijum.LongPress), drags it onto the tool and lets go.
	static void FromTray(JubangPlate plate)
	{
		// Ten stationary frames on the plate come before the finger moves. Then ten Moved steps
		// reach the tool's screen point, where the finger is released.
		Vector2 p = Screen(plate.gameObject), q = Screen(Singleton<GiguJojulja>.Instance.gameObject);
		Touch(p, TouchPhase.Began);
		Touch(p, TouchPhase.Stationary, 10);
		for (int i = 1; i <= 10; i++) Touch(Vector2.Lerp(p, q, i / 10f), TouchPhase.Moved);
		Touch(q, TouchPhase.Ended);
		Host.SetTouches();
	}

	[Fact]
	public void BatterFillsTheJugPullsPourCavitiesTheChilledMouldShowsThemAndItsShakerDropsPieces()
	{
		Kitchen();
		var plate = Plate();
		var gigu = Singleton<GiguJojulja>.Instance;
		gigu.GroundDepth = 1f;
		gigu.AllowChocoTul = true;
		gigu.liquid = Go("liquid");
		Add<LiquidFoodGameObject>(gigu.liquid);
		Add<LiquidDrag>(gigu.liquid);
		Add<MeshRenderer>(Go("mesh", gigu.liquid));
		Host.MakePrefab(gigu.liquid);
		// The mould as the tray shows it: its blueprint (with the pieces its shaker pours), a print per cavity, the shaker.
		ej.tulPrint = Blueprint(Color.white);
		ej.tulPrint.isCandyTul = true;
		ej.tulPrint.DisplayMesh = new Mesh();
		ej.tulPrint.spawnInstance = Blueprint(Color.white);
		var print = Go("print");
		var printBatter = Go("batter", print);
		Go("base", printBatter);
		Add<SkinnedMeshRenderer>(Go("top", printBatter));
		Host.MakePrefab(print);
		ej.tultray = new List<GameObject> { print };
		// All four cavities use print 0; none is filled yet and none has a material.
		ej.tulIdx = new List<int> { 0, 0, 0, 0 };
		ej.tulFilled = new List<bool> { false, false, false, false };
		ej.tulMat = new List<Material> { null, null, null, null };
		ej.TulPrefab = Prefab("shaker");
		Add<BoxCollider>(ej.TulPrefab);
		Add<Animation>(ej.TulPrefab).AddClip(new AnimationClip { length = 0.5f }, "flourPack_flow_v01");
		Add<TulFoodGameObject>(ej.TulPrefab);
		Add<TulFoodDrag>(ej.TulPrefab);

		// The mould tool: the lever, the jug on its turntable, four empty cavities on the holder.
		var m = Go("molding");
		var mj = Add<MoldingJojulja>(m);
		mj.mainTul = Go("mainTul", m).transform;
		var tc = Add<TulController>(m);
		// The holder sits at y -0.2, with cavities at x 0, 0.05, 0.1 and 0.15.
		tc.TulItemHolder = Go("cavities", m, 0f, -0.2f);
		for (int i = 0; i < 4; i++)
		{
			var batter = Go("batter", Go("cavity", tc.TulItemHolder, 0.05f * i, -0.2f));
			Add<Tul>(batter.transform.parent.gameObject);
			// Each cavity's batter child starts inactive, and a pour shows as it becoming active.
			batter.SetActive(false);
			Add<MeshRenderer>(batter);
			var bt = Add<BbangTul>(batter);
			bt.upperJoints = new List<GameObject> { Go("joint", batter) };
			bt.startCv = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		}
		// Each pull shifts the holder by -0.05, so two pulls leave it at local x -0.1.
		tc.moveDist = -0.05f;
		tc.tulUpGroup = Go("upGroup", m);
		tc.zubGiRotation = Go("jugTurn", m, 0f, 0.1f);
		tc.Button = Go("lever", m, -0.1f);
		tc.ButtonCollider = Add<BoxCollider>(tc.Button, 0.04f);
		var jug = Go("jug", tc.zubGiRotation, 0f, 0.1f);
		Add<SkinnedMeshRenderer>(jug).sharedMesh = new Mesh();
		var zub = tc.zubGiMixture = Add<ZubGiMixture>(jug);
		zub.topBone = Go("bone", jug).transform;
		var batterColor = new Color(0.5f, 0.25f, 0.1f, 1f);
		plate.AddTrayLiquid(batterColor); // the plate holds the batter
		Host.RunFrames(2);

		// The batter let go over the tool fills the jug; each pull, however long held, pours the next cavity and drains the jug a quarter.
		FromTray(plate);
		Host.RunSeconds(2f);
		Assert.True(zub.IsFilled() && jug.GetComponent<Renderer>().enabled);
		AssertColor(batterColor, jug.GetComponent<Renderer>().material.color, 0.01f);
		for (int n = 0; n < 2; n++)
		{
			// The first pull holds 5 frames and the second 155.
			Pull(tc.Button, 250f, 5 + 150 * n);
			Host.RunSeconds(1.6f);
		}
		var cavities = tc.TulItemHolder.transform;
		for (int i = 0; i < 4; i++)
			Assert.True(cavities.GetChild(i).GetChild(0).gameObject.activeSelf == i < 2 && ej.tulFilled[i] == i < 2);
		AssertColor(batterColor, cavities.GetChild(1).GetChild(0).GetComponent<Renderer>().material.color, 0.01f);
		Assert.Equal(2, mj.jsg.moldingCnt);
		// The 0.5 factor matches the half of the jug drained by two quarter pulls.
		Assert.Equal(-0.035f * 0.5f, zub.topBone.localPosition.x, 0.001f);
		Assert.Equal(-0.1f, cavities.localPosition.x, 0.001f);

		// The tool is left; RestoreTableFoodToTray would put a mould food on the plate this way, but nothing here
		// makes the mould tool's mould a table food.
		UnityEngine.Object.Destroy(m);
		plate.AddTulFood();
		// The fridge chills the mould taken from the plate and turns it over; left, it is on the plate with its cavities.
		var f = Go("fridge");
		var rc = Add<RefrigerController>(f);
		rc.door = Go("door", f);
		// The fridge door starts turned 90° about y.
		rc.door.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		rc.refrigerTongue = Go("tongue", f);
		rc.pan = Go("pan", f);
		rc.theroeometer = Go("thermometer", f);
		var close = Go("closeA", f, 0f, 0.1f);
		rc.CloseCollider = Add<BoxCollider>(close, 0.04f);
		rc.CloseColliderB = Add<BoxCollider>(Go("closeB", f, -0.2f, 0.1f), 0.04f);
		rc.leftHand = Prefab("leftHand");
		rc.rightHand = Prefab("rightHand");
		rc.nangjangPtc = Add<ParticleSystem>(f);
		var lip = Add<JuingongLip>(Go("mouth", null, 5f)); // the kitchen's character, out of the way
		lip.InnerCollider = lip.OuterCollider = Add<BoxCollider>(lip.gameObject, 0.1f);
		Host.RunFrames(2);
		FromTray(plate);
		Host.RunSeconds(0.6f);
		// The mould lifted from the plate is the only table food, now parented to the fridge's
		// tongue.
		var mt = ej.tableFood[0].Object.transform;
		Assert.Same(rc.refrigerTongue.transform, mt.parent);
		Tap(close);
		// 3.8 s after the closeA tap, cooking is finished and the door is open. The mould is
		// upside down, up.y below -0.95, and has a MainTulShaker.
		Host.RunSeconds(3.8f);
		Assert.True(rc.isCookFinished && !rc.isClosed && mt.up.y < -0.95f && mt.GetComponent<MainTulShaker>() != null);
		ej.RestoreTableFoodToTray(); // the fridge is left
		UnityEngine.Object.Destroy(f);
		Host.RunSeconds(2f); // the camera comes back from the fridge's offsets
		// On the plate's first tray food, child 0 holds one print per cavity; only the two poured
		// prints show batter, in the batter colour.
		var prints = plate.GetTrayFoods()[0].transform.GetChild(0);
		for (int i = 0; i < 4; i++)
			Assert.Equal(i < 2, prints.GetChild(i).GetChild(0).gameObject.activeSelf);
		AssertColor(batterColor, prints.GetChild(1).GetChild(0).GetChild(1).GetComponent<Renderer>().material.color, 0.01f);

		// Over the mixer the mould is a shaker: let go, it pours its pieces, which stick to the bowl, and goes.
		Add<MixerController>(Go("mixer"));
		var bowl = Go("bowl", null, 0f, -0.05f);
		// The bowl is on the tool layer and is a 0.1 box centred at y -0.05, so its top is at y 0.
		bowl.layer = LayerMask.NameToLayer("tool");
		Add<BoxCollider>(bowl, 0.1f);
		FromTray(plate);
		var shaker = UnityEngine.Object.FindObjectOfType<TulFoodGameObject>();
		Assert.Equal(5, ej.tableFood.Count);
		foreach (var piece in ej.tableFood.ToArray())
		{
			Assert.Same(ej.tulPrint.spawnInstance, piece.OriginBlueprint);
			// The physics would stop each falling piece on the bowl.
			piece.Object.GetComponent<Rigidbody>().isKinematic = true;
			// Each piece is set 0.005 above the bowl top at y 0.
			piece.Object.transform.position = new Vector3(piece.Object.transform.position.x, 0.005f, 0f);
		}
		Host.RunFrames(1);
		// A frame later the pieces have left tableFood and become the bowl's five children; 0.6 s
		// after that the shaker is gone.
		Assert.Empty(ej.tableFood);
		Assert.Equal(5, bowl.transform.childCount);
		Host.RunSeconds(0.6f);
		Assert.True(shaker == null);

		// Errors are captured from here so the last step can require that none were written.
		var err = new System.IO.StringWriter();
		Console.SetError(err);
		UnityEngine.Object.Destroy(gigu.gameObject);	// a shaker held where no tool is
		Touch(Screen(bowl), TouchPhase.Began);
		// CreateTul is invoked directly with the finger down on the bowl and a press filter that
		// matches any touch; the finger then moves for three frames.
		Call("CreateTul", new EumsikGakChae(ej.tulPrint, 1, true), TouchSystem.FilterTouch(MTouchState.Press, t => true), Vector3.zero, Quaternion.identity, false, false, 13, null);
		Touch(Screen(bowl), TouchPhase.Moved, 3);
		Host.SetTouches();
		Assert.Equal("", err.ToString());
	}

	[Fact]
	public void PackagingWrapsChocolateInPickedSlot()
	{
		Kitchen();
		var m = Go("packager");
		var pj = Add<PackageJojulja>(m);
		var slots = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			// Slots sit at x 0, 0.03, 0.06 and 0.09, y -0.1, each with roller and base children.
			slots[i] = Go("slot", m, 0.03f * i, -0.1f).transform;
			Go("roller", slots[i].gameObject);
			Go("base", slots[i].gameObject);
		}
		pj.SlotA = slots[0]; pj.SlotB = slots[1]; pj.SlotC = slots[2]; pj.SlotD = slots[3];
		pj.topGeo = Go("top", m, 0f, 0.00454f);
		pj.joyStick = Go("joystick", m, -0.1f);
		pj.JoyStickCollider = Add<BoxCollider>(pj.joyStick, 0.04f);
		pj.button = Go("buttonA", m, 0.1f).transform;
		pj.ButtonCollider = Add<BoxCollider>(pj.button.gameObject, 0.03f);
		pj.buttonB = Go("buttonB", m, 0.16f).transform;
		pj.ButtonColliderB = Add<BoxCollider>(pj.buttonB.gameObject, 0.03f);
		pj.railGeo = pj.smallRotator = pj.topRotator = Go("rail", m);
		pj.tape = Go("tape", m);
		Add<MeshRenderer>(pj.tape);
		pj.packageGeo = Prefab("wrap");
		Add<PackageMesh>(pj.packageGeo);
		pj.targetTex = new Texture2D(4, 4);
		Host.RunFrames(2);
		Assert.True(Singleton<BottomSunbanJojulja>.Instance.packageItems.activeSelf);
		var choc = new EumsikGakChae[2];
		for (int i = 0; i < 2; i++)
		{
			var bp = Blueprint(Color.white);
			bp.chocoIdx = i + 1;
			// packageY 0.002 is the local height at which the wrap is later found.
			bp.packageY = 0.002f;
			choc[i] = Food(bp);
		}
		Host.RunFrames(1);
		foreach (var c in choc) c.Object.drag.ReleaseTouch(false); // dropped on the machine: parked in slots A and B
		Assert.Same(slots[1], choc[1].Object.transform.parent);

		// One second after button A the rail is at local x -0.027.
		Tap(pj.button.gameObject);
		Host.RunSeconds(1f);
		Assert.Equal(-0.027f, pj.railGeo.transform.localPosition.x, 0.001f);
		// A 120 px joystick pull closes the machine, and 0.8 s later it is open again. Only the
		// slot B chocolate has a wrap child, a PackageMesh whose material uses targetTex.
		Pull(pj.joyStick, 120f);
		Assert.True(pj.isClosed);
		Host.RunSeconds(0.8f);
		Assert.False(pj.isClosed);
		Assert.Equal(0, choc[0].Object.transform.childCount);
		var wrap = choc[1].Object.transform.GetChild(0);
		Assert.NotNull(wrap.GetComponent<PackageMesh>());
		Assert.Same(pj.targetTex, wrap.GetComponent<Renderer>().material.GetTexture("_MainTex"));
		Assert.Equal(0.002f, wrap.localPosition.y, 0.0001f);
	}
}
