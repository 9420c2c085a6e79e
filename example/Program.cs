/*
 * The program's start: does the Unity player's part for the title screen and no more. It builds the
 * GameObjects the title scene holds, loads the scene, runs frames, presses the promo popup's exit
 * button and then the start button through Input touches, and prints what the game logs, the URL it
 * opens and the level it asks for.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Kept static so that Main can press and inspect the objects BuildTitle creates.
/// </summary>
static class Program
{
	static GameObject startButton, playButton, promo, promoExit, rateUs;
	static Renderer fade;

	/// <summary>
	/// Makes a named object at a world position, under an optional parent. A positive button value
	/// also gives it a square box collider of that side, 0.1 deep, and an input detector, so
	/// touches can hit it. Zero leaves it plain.
	/// </summary>
	static GameObject Obj(string name, Vector3 pos, Transform parent = null, float button = 0f)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.position = pos;
		if (button > 0f)
		{
			go.AddComponent<BoxCollider>().size = new Vector3(button, button, 0.1f);
			go.AddComponent<UnityInputDetectorBehaviour>();
		}
		return go;
	}

	// The title scene "SeonTak" as the editor would hold it.
	static void BuildTitle()
	{
		var cam = Obj("Main Camera", new Vector3(0f, 0f, -10f));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();

		var quad = Obj("FadeQuad", new Vector3(0f, 0f, -9f));
		fade = quad.AddComponent<MeshRenderer>();
		fade.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		var faderGo = Obj("Fader", Vector3.zero);
		// The object stays inactive while the fader's fields are set. Unity runs Awake and
		// OnEnable for components on an inactive object only once it is activated, so those calls
		// see FadeTransforms and LerpTime already filled.
		faderGo.SetActive(false);
		faderGo.AddComponent<SpriteRenderer>();
		var fader = faderGo.AddComponent<FadingJojulja>();
		fader.FadeTransforms = new[] { quad.transform };
		fader.LerpTime = 0.5f;
		faderGo.SetActive(true);

		var sound = Obj("Sound", Vector3.zero);
		sound.AddComponent<SoriJojulja>();
		sound.AddComponent<PicaSoriJungsim>().Start = new SoriHyogwa { Clip = new AudioClip { name = "start", length = 0.8f } };

		startButton = Obj("StartButton", new Vector3(0f, -2.5f, 0f), null, 2f);
		playButton = Obj("PlayButton", new Vector3(0f, -2.5f, 0.5f));
		playButton.AddComponent<Animation>().AddClip(new AnimationClip { name = "introPlay", length = 1f }, "introPlay");

		promo = Obj("CrossPromotion", new Vector3(0f, 0.5f, 0f), null, 4f);
		promoExit = Obj("ExitButton", new Vector3(1.8f, 2.2f, -0.5f), promo.transform, 0.6f);
		// The popup starts hidden, so its state printed after loading shows what the scene itself
		// did with it.
		promo.SetActive(false);
		var list = Obj("CrossPromotionList", new Vector3(0f, 0.5f, 0f));
		Obj("ExitButton", new Vector3(3f, 2.5f, -0.5f), list.transform, 0.6f);
		var icons = Obj("Icons", new Vector3(0f, 0.5f, -0.2f), list.transform);
		for (int i = 0; i < 7; i++)
			Obj("Icon" + i, new Vector3(i * 1.2f - 3.6f, 0.5f, -0.2f), icons.transform, 1f);
		list.SetActive(false);
		rateUs = Obj("RateUsIcon", new Vector3(5f, 3.5f, 0f), null, 1f);

		var title = Obj("Scene", Vector3.zero);
		// As with the fader, the scene object stays inactive until every field below is set.
		title.SetActive(false);
		var scene = title.AddComponent<Scene__SeonTak>();
		// The start button field is not public, so it is set through reflection.
		typeof(Scene__SeonTak).GetField("startButton", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene, startButton);
		scene.playButton = playButton;
		scene.crossPromotion = promo;
		scene.crossPromotionIcon = Obj("CrossPromotionIcon", new Vector3(-5f, 3.5f, 0f), null, 1f);
		scene.crossPromotionList = list;
		scene.rateUsIcon = rateUs;
		scene.FadingJojulja = fader;
		scene.audiosource = title.AddComponent<AudioSource>();
		scene.audiosource.clip = new AudioClip { name = "titleMusic", length = 30f };
		title.SetActive(true);
	}

	static void Say(string text) { Console.WriteLine($"[player {Time.time:0.00}s] {text}"); }

	// A finger pressed on the object's screen point for one frame, then lifted.
	static void Press(string what, GameObject go)
	{
		// The screen point's depth is dropped by the conversion to Vector2.
		Vector2 p = Camera.main.WorldToScreenPoint(go.transform.position);
		Say($"touch on {what} at ({p.x:0}, {p.y:0})");
		// The count taken before the press lets the loop below print only the URLs opened during
		// it. With 2 before and 3 after, GetRange(2, 1) gives the one new URL.
		int urls = Host.OpenedUrls.Count;
		Host.SetTouches(Host.Touch(0, p, TouchPhase.Began));
		Host.RunFrames(1);
		Host.SetTouches(Host.Touch(0, p, TouchPhase.Ended));
		Host.RunFrames(1);
		// Clearing the touches leaves later frames with no finger down.
		Host.SetTouches();
		foreach (string url in Host.OpenedUrls.GetRange(urls, Host.OpenedUrls.Count - urls))
			Say("URL opened: " + url);
	}

	static void Main()
	{
		// Both scenes are registered before LoadLevel, so each name the game asks for resolves to
		// a builder.
		Host.RegisterScene("SeonTak", BuildTitle);
		Host.RegisterScene("DaeGi", () => Say("scene DaeGi asked for (not part of this example)"));
		Say("screen " + Screen.width + "x" + Screen.height + ", loading the title scene");
		Application.LoadLevel("SeonTak");
		Host.RunSeconds(1.5f);
		Say("promo popup shown: " + promo.activeSelf);
		Press("the start button (promo open)", startButton);
		Say("intro playing: " + playButton.GetComponent<Animation>().IsPlaying("introPlay"));
		Press("the rate-us icon", rateUs);
		Press("the promo popup's exit button", promoExit);
		Say("promo popup shown: " + promo.activeSelf);
		Press("the start button", startButton);
		Say("intro playing: " + playButton.GetComponent<Animation>().IsPlaying("introPlay"));
		// Only the sources still playing at this moment are printed.
		foreach (AudioSource a in UnityEngine.Object.FindObjectOfType<SoriJojulja>().GetComponents<AudioSource>())
			if (a.isPlaying)
				Say("sound playing: " + a.clip.name);
		Host.RunSeconds(1.4f);
		Say($"fading to white: alpha {fade.sharedMaterial.color.a:0.00}");
		Host.RunSeconds(0.5f);
		Say("character to load: " + JuingongBurugi.CharacterToLoad);
		Say("levels loaded: " + string.Join(", ", Host.LoadedLevels));
	}
}
