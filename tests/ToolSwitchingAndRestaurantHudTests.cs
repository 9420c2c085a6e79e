/*
 * Covers switching between tool scenes and the restaurant buttons of the GUI hub. Hub builds the
 * main scene's singletons in the test host. Tool scenes are registered with the host as callbacks,
 * so their objects exist only once the loader loads that scene by name. The tests then advance
 * simulated time, taps and the Escape key. They check which levels are loaded, where the game
 * camera sits, which hub buttons are active and which ad requests were made. Each test starts with
 * Host.Reset, so singletons from an earlier build do not leak into it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Tool switching and the GUI hub, leaving a tool, restaurant HUD (the fader, back key and home button are in FaderTests).
public class ToolSwitchingAndRestaurantHudTests
{
	/// <summary>
	/// The kitchen camera's default and ad positions. After a tool is left, the first test expects
	/// the game camera's OrgPos at KitchenAd rather than KitchenDef.
	/// </summary>
	static readonly Vector3 KitchenDef = new Vector3(0f, 1f, -4f), KitchenAd = new Vector3(0f, 1.2f, -4.5f);

	/// <summary>
	/// Sets the active state last. A caller can therefore pass false and get an object that starts
	/// hidden, as the tool and restaurant buttons need.
	/// </summary>
	static GameObject Go(string name, Transform parent = null, bool active = true)
	{
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.SetActive(active);
		return g;
	}

	/// <summary>
	/// A plain camera at a world position. Callers add the role component (GUICamera, GameCamera,
	/// SunbanCamera) themselves.
	/// </summary>
	static Camera Cam(string name, Vector3 pos, Transform parent = null)
	{
		var g = Go(name, parent);
		g.transform.position = pos;
		return g.AddComponent<Camera>();
	}

	// A camera pose as the kitchen and each tool scene hold it: a Camera with the ad and default positions.
	static Camera Pose(string name, Transform parent, Vector3 def, Vector3 ad, float pitch)
	{
		// def serves both as the starting position and as DefPosition. Only ad differs between the
		// two stored positions.
		var c = Cam(name, def, parent);
		// Only the pitch is set. The first test expects the game camera to take the tool pose's
		// 40-degree pitch.
		c.transform.rotation = Quaternion.Euler(pitch, 0f, 0f);
		var p = c.gameObject.AddComponent<CamAdPosition>();
		p.DefPosition = def;
		p.AdPosition = ad;
		return c;
	}

	/// <summary>
	/// A button is an object with a child named "collider" carrying a 0.04 box, which taps through
	/// the GUI camera can hit. The bubble relies on this child being GetChild(0).
	/// </summary>
	static GameObject Button(string name, Transform parent, bool active = true)
	{
		var b = Go(name, parent, active);
		Go("collider", b.transform).AddComponent<BoxCollider>().size = new Vector3(0.04f, 0.04f, 0.01f);
		return b;
	}

	// The main scene: cameras, touch, sound, ads, tray, food, GiguLoader, PicaJojulja and GuiJojulja with its buttons.
	// The restaurant buttons are built in the state the hub must change: shown in the kitchen, hidden in the restaurant.
	internal static GuiJojulja Hub(SceneLoader.SceneList where)
	{
		// The character view is built only when the host loads "JuingongView", the name given
		// below as loader.CharacterViewScene.
		Host.RegisterScene("JuingongView", () =>
		{
			var view = Go("character").AddComponent<JuingongViewJojulja>();
			view.plateHolderA = Go("plateHolderA", view.transform).transform;
		});
		// The same where value later decides whether the restaurant buttons start active.
		Go("scene").AddComponent<SceneLoader>().currentScene = where;
		// The orthographic GUI camera sits at z -10 with a 0.01 near plane. Buttons at z 0 and the
		// banner bar at z -9.7, 0.3 in front of it, are both within its view.
		var guiCam = Cam("guiCam", new Vector3(0f, 0f, -10f));
		guiCam.orthographic = true;
		guiCam.nearClipPlane = 0.01f;
		guiCam.gameObject.AddComponent<GUICamera>();
		Go("touch").AddComponent<TouchSystem>();
		var main = Cam("Main Camera", new Vector3(0f, 1f, -5f));
		main.tag = "MainCamera";
		main.gameObject.AddComponent<GameCamera>();
		Cam("trayCam", new Vector3(0f, 1f, -5f)).gameObject.AddComponent<SunbanCamera>();
		var sound = Go("sound");
		sound.AddComponent<SoriJojulja>();
		sound.AddComponent<PicaSoriJungsim>().ToolBackButton = new SoriHyogwa { Clip = new AudioClip { length = 0.2f } };
		Go("data").AddComponent<DataJaryo>();
		Go("admob").AddComponent<AdmobJojulja>();
		Go("banner").AddComponent<AdmobJojuljaBanner>();
		Go("trayTool").AddComponent<TrayToolButton>();
		var ej = Go("food").AddComponent<EumsikJojulja>();
		ej.Liquid = new Material(Shader.Find("Liquid"));
		var tray = Go("tray").AddComponent<SunbanJojulja>();
		tray.TrayShelf = Go("shelf", tray.transform).transform;
		tray.PlateHolder = Go("plates", tray.transform).transform;
		// The kitchen pose is pitched 10 degrees. Its ad position is what the game camera returns
		// to when a tool is left.
		Go("kitchenView").AddComponent<JubangViewRootController>().jubangCam = Pose("jubangCam", null, KitchenDef, KitchenAd, 10f);
		// The loader and the hub share this fader. The first test reads its fadeing flag through
		// the loader, while PicaJojulja gets a separate one.
		var fader = FaderTests.MakeFader(0.5f);
		var loader = Go("loader").AddComponent<GiguLoader>();
		loader.CharacterViewScene = "JuingongView";
		loader.JubangScene = "JuBang";
		loader.FadingJojulja = fader;
		Go("pica").AddComponent<PicaJojulja>().FadingJojulja = FaderTests.MakeFader(0.5f);

		var gui = Go("gui").AddComponent<GuiJojulja>();
		var t = gui.transform;
		gui.FadingJojulja = fader;
		gui.trayRootButton = Button("trayRoot", t);
		// trayBottomButton, boxclose, glazing and coinPocket start hidden. The first test expects
		// the loader to show or hide several of them per tool.
		gui.trayBottomButton = Button("trayBottom", t, false);
		gui.trayBottomDecoButton = new List<GameObject>();
		gui.trayBottomTopingButton = new List<GameObject>();
		gui.backButton = Button("back", t);
		gui.boxcloseButton = Button("boxclose", t, false);
		gui.glazingButton = Button("glazing", t, false);
		gui.coinPocketButton = Button("coinPocket", t, false);
		gui.plateDeCoButton = Button("plateDeCo", t);
		var deco = gui.plateDeCoButton.AddComponent<plateDeCoButton>();
		deco.anim = gui.plateDeCoButton.AddComponent<Animation>();
		deco.sprite = gui.plateDeCoButton.AddComponent<SpriteRenderer>();
		// The banner bar starts inactive. Its only collider is a strip 100 units wide and 0.01
		// high, placed just in front of the GUI camera. The second test expects this strip to
		// swallow one of two taps.
		var bar = Go("bannerBottomBar", t, false);
		var small = Go("small", bar.transform).AddComponent<BoxCollider>();
		small.size = new Vector3(100f, 0.01f, 0.01f);
		bar.transform.position = new Vector3(0f, 0f, -9.7f);
		bar.AddComponent<BannerBottomBar>().SmallCollider = small;
		gui.bannerBottomBar = bar;
		// True only in the kitchen scene, so these buttons start in the state the hub must
		// reverse.
		bool shown = where == SceneLoader.SceneList.JuBang;
		gui.moveToJubangButton = Button("moveToJubang", t, shown);
		gui.homeButton = Button("home", t, shown);
		gui.homeButton.transform.position = new Vector3(0f, 0.15f, 0f);
		var home = gui.homeButton.AddComponent<HomeButton>();
		home.anim = gui.homeButton.AddComponent<Animation>();
		home.anim.AddClip(new AnimationClip { length = 0.2f }, "buttonAnimNormal");
		home.anim.AddClip(new AnimationClip { length = 0.2f }, "buttonAnimIdle");
		// The bubble that leaves a tool: its two sprites and its button animation.
		var bubble = Button("bubble", t).AddComponent<BubbleButton>();
		// The first test projects this position through the GUI camera to find where to tap.
		bubble.transform.position = new Vector3(0.1f, -0.1f, 0f);
		// GetChild(0) is the "collider" child made by Button. It gets the first sprite, and
		// bubbleSprite beneath it holds the second.
		bubble.transform.GetChild(0).gameObject.AddComponent<SpriteRenderer>();
		Go("bubbleSprite", bubble.transform.GetChild(0)).AddComponent<SpriteRenderer>();
		bubble.anim = bubble.gameObject.AddComponent<Animation>();
		bubble.anim.AddClip(new AnimationClip { length = 0.2f }, "buttonAnimNormal");
		bubble.anim.AddClip(new AnimationClip { length = 0.2f }, "buttonAnimIdle");
		gui.shopButton = Button("shop", t, shown);
		gui.heartButton = Button("heart", t, shown);
		gui.recipeButton = Button("recipe", t, shown);
		return gui;
	}

	// A tool scene as Load finds it: its GiguJojulja with the tool's camera pose (and the mould controller for the mould tool).
	static void Tool(string name, Vector3 def, bool mould = false)
	{
		// The root is named after the scene. The first test checks GiguJojulja.Instance.name
		// against it to see which tool is loaded.
		var root = Go(name);
		if (mould)
			root.AddComponent<MoldingJojulja>().mainTul = Go("mainTul", root.transform).transform;
		var tool = root.AddComponent<GiguJojulja>();
		// The ad position is def + up. The first test expects the game camera's OrgPos there, e.g.
		// (1, 3, -3) for the mould at (1, 2, -3).
		tool.targetCam = Pose("targetCam", root.transform, def, def + Vector3.up, 40f).transform;
		// Lets the bubble and Escape leave the tool. The first test turns it off once to show that
		// a tap is then ignored.
		tool.isBackAllowed = true;
	}

	/// <summary>
	/// Reads activeSelf of each object in order, so button states compare with a bool array in one
	/// assertion.
	/// </summary>
	static bool[] Active(params GameObject[] gos) { var a = new bool[gos.Length]; for (int i = 0; i < a.Length; i++) a[i] = gos[i].activeSelf; return a; }

	[Fact]
	public void ToolSwitchingLoadsToolsMovesCameraAndShowsToolButtons()
	{
		Host.Reset();
		var gui = Hub(SceneLoader.SceneList.JuBang);
		var mouldPos = new Vector3(1f, 2f, -3f);
		var knifePos = new Vector3(-1f, 2f, -2f);
		Host.RegisterScene("Mould", () => Tool("Mould", mouldPos, true));
		Host.RegisterScene("Knife", () => Tool("Knife", knifePos));
		// Lets the main scene finish starting up before any tool is loaded or any callback is
		// counted.
		Host.RunSeconds(1f);
		var loader = GiguLoader.Instance;
		var cam = GameCamera.Instance;
		var ads = AdmobJojulja.Instance.Requests;
		int loaded = 0;
		loader.OnToolLoaded += () => loaded++;
		// The order matters for the expected arrays. The mould shows the first four buttons and
		// the knife the first three. The kitchen shows only plateDeCo.
		var tool = new[] { gui.backButton, gui.trayRootButton, gui.coinPocketButton, gui.trayBottomButton, gui.plateDeCoButton };

		// The load runs behind the fade. At 0.3 s the fader is running and the level is not yet
		// loaded; by 0.9 s it is.
		loader.Load("Mould");
		Host.RunSeconds(0.3f);
		Assert.True(loader.FadingJojulja.fadeing);
		Assert.DoesNotContain("Mould", Host.LoadedLevels);
		Host.RunSeconds(0.6f);
		Assert.Contains("Mould", Host.LoadedLevels);
		var mould = GiguJojulja.Instance;
		Assert.Equal("Mould", mould.name);
		Assert.Equal(mouldPos + Vector3.up, cam.OrgPos);
		Assert.Equal(40f, cam.transform.rotation.eulerAngles.x, 2);
		Assert.False(AdmobJojuljaBanner.Instance.gameObject.activeSelf);
		// OnToolLoaded fires only after a further 0.5 s, once the level is already in place.
		Assert.Equal(0, loaded);
		Host.RunSeconds(0.5f);
		Assert.Equal(1, loaded);
		Assert.Equal(new[] { true, true, true, true, false }, Active(tool));

		// Switching tools directly destroys the mould's GiguJojulja. Unity's overloaded == makes
		// the destroyed instance compare equal to null.
		loader.Load("Knife");
		Host.RunSeconds(1.5f);
		Assert.True(mould == null);
		Assert.Equal(knifePos + Vector3.up, cam.OrgPos);
		Assert.Equal(new[] { true, true, true, false, false }, Active(tool));

		// A tap on the bubble leaves the tool, unless the tool is at work.
		var bubble = Object.FindObjectOfType<BubbleButton>();
		Vector2 at = GUICamera.Instance.getCam().WorldToScreenPoint(bubble.transform.position);
		// With the tool at work, the tap must leave the scene unchanged for 1.5 s.
		GiguJojulja.Instance.isBackAllowed = false;
		TitleTouchCamerasAndSoundTests.Tap(at);
		Host.RunSeconds(1.5f);
		Assert.Equal("Knife", loader.currentScene);
		GiguJojulja.Instance.isBackAllowed = true;
		// The accepted tap starts buttonAnimNormal at once. The return to the kitchen completes
		// within 1.5 s.
		TitleTouchCamerasAndSoundTests.Tap(at);
		Assert.True(bubble.anim.IsPlaying("buttonAnimNormal"));
		Host.RunSeconds(1.5f);
		Assert.Equal("JuBang", loader.currentScene);
		Assert.Null(GiguJojulja.Instance);
		Assert.Equal(KitchenAd, cam.OrgPos);
		Assert.Equal(new[] { false, false, false, false, true }, Active(tool));
		Assert.True(AdmobJojuljaBanner.Instance.gameObject.activeSelf);
		Assert.Contains("ShowBanner", AdmobJojuljaBanner.Instance.Requests);
		Assert.True(gui.bannerBottomBar.activeSelf);
		// Leaving a tool shows the banner and requests it, but shows no full-screen ad.
		Assert.DoesNotContain("ShowAd", ads);

		// The third tool load is where the test expects an ad to be shown. By then there are four
		// LoadAd requests and exactly one ShowAd. OnToolLoaded has fired three times: mould,
		// knife, knife.
		loader.Load("Knife");
		Host.RunSeconds(3f);
		Assert.Equal(4, ads.FindAll(r => r == "LoadAd").Count);
		Assert.Single(ads.FindAll(r => r == "ShowAd"));
		Assert.Equal(3, loaded);

		// Escape leaves the tool like the bubble, back to the kitchen ad pose.
		Host.PressKey(KeyCode.Escape);
		Host.RunSeconds(1.5f);
		Assert.Equal("JuBang", loader.currentScene);
		Assert.Null(GiguJojulja.Instance);
		Assert.Equal(KitchenAd, cam.OrgPos);
	}

	[Fact]
	public void RestaurantButtonsPerSceneAndBannerBarSwallowsTouches()
	{
		Host.Reset();
		var gui = Hub(SceneLoader.SceneList.JuBang);
		var hud = new[] { gui.moveToJubangButton, gui.homeButton, gui.shopButton, gui.heartButton, gui.recipeButton };
		Host.RunFrames(3);
		// Built active for the kitchen, these buttons must be hidden by the hub within three
		// frames.
		Assert.All(hud, b => Assert.False(b.activeSelf));
		Assert.True(gui.bannerBottomBar.activeSelf);
		int below = 0;
		// Counts presses that reach the FOOD layer of the touch system. The predicate accepts any
		// touch.
		TouchSystem.Instance.AddTouchDelegate(ts => { if (TouchSystem.FilterTouch(MTouchState.Press, t => true) != null) below++; }, TouchWoosun.FOOD);
		// Two taps at the horizontal centre, at 15% and 50% of a 720-pixel height, each released
		// and cleared before the next.
		foreach (float y in new[] { 0.15f, 0.5f })
		{
			Host.SetTouches(Host.Touch(0, new Vector2(640f, 720f * y), TouchPhase.Began));
			Host.RunFrames(1);
			Host.SetTouches(Host.Touch(0, new Vector2(640f, 720f * y), TouchPhase.Ended));
			Host.RunFrames(1);
			Host.SetTouches();
		}
		// Exactly one tap gets through; the other is swallowed by the banner bar's strip.
		Assert.Equal(1, below);

		// Rebuilt in the restaurant, where the buttons start hidden and the hub must show all
		// five.
		Host.Reset();
		gui = Hub(SceneLoader.SceneList.Sikdang);
		Host.RunFrames(3);
		Assert.All(new[] { gui.moveToJubangButton, gui.homeButton, gui.shopButton, gui.heartButton, gui.recipeButton }, b => Assert.True(b.activeSelf));
	}
}
