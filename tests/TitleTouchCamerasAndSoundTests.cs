/*
 * Checks the title scene, touch dispatch, the cameras and the sound player, each built in code and
 * driven through Host with taps, key presses and elapsed time. The title test registers scene
 * builders with Host and follows one flow through SeonTak: the promo blocks the start button until
 * closed, the rate icon opens one URL, Escape quits, and after the fade DaeGi loads. The touch
 * tests log what each priority's delegate receives and check that pooled MTouch objects come back
 * reset. The rest cover GameCamera easing, five-by-three letterboxing and one-shot against looping
 * sounds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Title screen, touch input, cameras and screen, sound.
public class TitleTouchCamerasAndSoundTests
{
	/// <summary>
	/// With button set, the box collider and UnityInputDetectorBehaviour make the object hittable
	/// by Tap.
	/// </summary>
	static GameObject Obj(string name, Vector3 pos, Transform parent = null, bool button = false)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.position = pos;
		if (button)
		{
			go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
			go.AddComponent<UnityInputDetectorBehaviour>();
		}
		return go;
	}

	static Camera MainCamera(Vector3 pos)
	{
		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.transform.position = pos;
		return cam.AddComponent<Camera>();
	}

	static void Tap(GameObject go) { Tap(Camera.main.WorldToScreenPoint(go.transform.position)); }

	/// <summary>
	/// Finger 0 begins at p for one frame, ends there the next, and the touch list is then cleared.
	/// </summary>
	internal static void Tap(Vector2 p)
	{
		Host.SetTouches(Host.Touch(0, p, TouchPhase.Began));
		Host.RunFrames(1);
		Host.SetTouches(Host.Touch(0, p, TouchPhase.Ended));
		Host.RunFrames(1);
		Host.SetTouches();
	}

	[Fact]
	public void TitleScreenStartsTheGameAfterThePromoIsClosed()
	{
		Host.Reset();
		GameObject start = null, promo = null, promoExit = null, rateUs = null, sound = null;
		Animation anim = null;
		Renderer fade = null;
		ExitButton exit = null, ok = null;
		var startClip = new AudioClip { length = 0.3f };
		// DaeGi builds nothing; it is registered so that loading it can be seen in LoadedLevels.
		Host.RegisterScene("DaeGi", () => { });
		Host.RegisterScene("SeonTak", () =>
		{
			var cam = MainCamera(new Vector3(0f, 0f, -10f));
			// Both buttons start at the same point, 12 in front of the camera.
			exit = Obj("exit", new Vector3(0f, 0f, 2f)).AddComponent<ExitButton>();
			ok = Obj("ok", new Vector3(0f, 0f, 2f)).AddComponent<ExitButton>();
			exit.isExit = true;
			exit.cam = ok.cam = cam;
			var quad = Obj("fadeQuad", Vector3.zero);
			fade = quad.AddComponent<MeshRenderer>();
			fade.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			// The fader is built inactive and switched on only after FadeTransforms and LerpTime
			// are set.
			var faderGo = Obj("fader", Vector3.zero);
			faderGo.SetActive(false);
			faderGo.AddComponent<SpriteRenderer>();
			var fader = faderGo.AddComponent<FadingJojulja>();
			fader.FadeTransforms = new[] { quad.transform };
			fader.LerpTime = 0.4f;
			faderGo.SetActive(true);
			sound = Obj("sound", Vector3.zero);
			sound.AddComponent<SoriJojulja>();
			sound.AddComponent<PicaSoriJungsim>().Start = new SoriHyogwa { Clip = startClip };
			start = Obj("start", new Vector3(0f, -2.5f, 0f), null, true);
			var play = Obj("play", Vector3.zero);
			anim = play.AddComponent<Animation>();
			anim.AddClip(new AnimationClip { length = 1f }, "introPlay");
			promo = Obj("promo", new Vector3(0f, 0.5f, 0f), null, true);
			promo.GetComponent<BoxCollider>().size = new Vector3(5f, 3f, 0.1f);
			promoExit = Obj("promoExit", new Vector3(2f, 1.5f, -0.5f), promo.transform, true);
			// The promo starts hidden; after 1.5 seconds the test expects it shown and the fade
			// quad fully transparent.
			promo.SetActive(false);
			var list = Obj("promoList", Vector3.zero);
			Obj("listExit", Vector3.zero, list.transform, true);
			var icons = Obj("listIcons", Vector3.zero, list.transform);
			for (int i = 0; i < 7; i++)
				Obj("icon" + i, new Vector3(i - 3f, 0f, 0f), icons.transform, true);
			list.SetActive(false);
			rateUs = Obj("rateUs", new Vector3(4f, 3f, 0f), null, true);
			var title = Obj("title", Vector3.zero);
			title.SetActive(false);
			var s = title.AddComponent<Scene__SeonTak>();
			// startButton is non-public, so it is set through reflection.
			typeof(Scene__SeonTak).GetField("startButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s, start);
			s.playButton = play;
			s.crossPromotion = promo;
			s.crossPromotionIcon = Obj("promoIcon", new Vector3(-4f, 3f, 0f), null, true);
			s.crossPromotionList = list;
			s.rateUsIcon = rateUs;
			s.FadingJojulja = fader;
			s.audiosource = title.AddComponent<AudioSource>();
			title.SetActive(true);
		});
		Application.LoadLevel("SeonTak");
		Host.RunSeconds(1.5f);
		Assert.True(promo.activeSelf);
		Assert.Equal(0f, fade.material.color.a, 3);
		// Both buttons must have moved apart to screen x 853 and 427 at y 180, still 12 deep.
		Assert.Equal(new Vector3(853f, 180f, 12f), Camera.main.WorldToScreenPoint(exit.transform.position), (x, y) => (x - y).magnitude < 0.01f);
		Assert.Equal(new Vector3(427f, 180f, 12f), Camera.main.WorldToScreenPoint(ok.transform.position), (x, y) => (x - y).magnitude < 0.01f);
		// While the promo is open, tapping start must not play the intro.
		Tap(start);
		Assert.False(anim.IsPlaying("introPlay"));
		// Tapping rateUs must record exactly one opened URL, and closing the promo must not add
		// another.
		Tap(rateUs);
		Assert.Equal(new[] { "market://details?id=com.example.candy" }, Host.OpenedUrls);
		Tap(promoExit);
		Assert.False(promo.activeSelf);
		Assert.Single(Host.OpenedUrls);
		// With the promo closed, start must play introPlay and the start clip, and set JUDY as the
		// character to load.
		Tap(start);
		Assert.True(anim.IsPlaying("introPlay"));
		Assert.Contains(sound.GetComponents<AudioSource>(), a => a.clip == startClip && a.isPlaying);
		Assert.Equal(Character.JUDY, JuingongBurugi.CharacterToLoad);
		Assert.False(Host.QuitCalled);
		Host.PressKey(KeyCode.Escape);
		Host.RunFrames(1);
		Assert.True(Host.QuitCalled);
		// 1.45 seconds on, the fade must be opaque with only SeonTak loaded; 0.1 seconds later
		// DaeGi must follow.
		Host.RunSeconds(1.45f);
		Assert.Equal(1f, fade.material.color.a, 3);
		Assert.Equal(new[] { "SeonTak" }, Host.LoadedLevels);
		Host.RunSeconds(0.1f);
		Assert.Equal(new[] { "SeonTak", "DaeGi" }, Host.LoadedLevels);
	}

	class Handlers
	{
		public List<string> Log = new List<string>();

		public void Gui(List<MTouch> touches)
		{
			foreach (MTouch t in touches)
				Log.Add("gui " + t.Index + " " + t.State);
			// Asks FilterTouch for a press left of x = 640; the expected log shows such a touch is
			// then not offered to Food as a press.
			TouchSystem.FilterTouch(touches, MTouchState.Press, t => t.Position.x < 640f, true);
		}

		public void Food(List<MTouch> touches)
		{
			MTouch t = TouchSystem.FilterTouch(touches, MTouchState.Press, _ => true, true);
			if (t != null)
				Log.Add("food took " + t.Index);
			foreach (MTouch h in touches)
				if (h.State != MTouchState.Press)
					Log.Add("food " + h.Index + " " + h.State + " " + h.Position);
		}
	}

	[Fact]
	public void TouchesReachDelegatesInPriorityOrder()
	{
		Host.Reset();
		new GameObject("touch").AddComponent<TouchSystem>();
		var h = new Handlers();
		Host.RunFrames(1);
		// Food is registered before Gui, yet the expected log has Gui first, so priority rather
		// than registration order sets who is called first.
		TouchSystem.Instance.AddTouchDelegate(h.Food, TouchWoosun.FOOD);
		TouchSystem.Instance.AddTouchDelegate(h.Gui, TouchWoosun.GUI);
		var a = new Vector2(100f, 100f);
		var b = new Vector2(900f, 100f);
		Host.SetTouches(Host.Touch(3, a, TouchPhase.Began));
		Host.RunFrames(1);
		Host.SetTouches(Host.Touch(3, a + Vector2.one, TouchPhase.Moved));
		Host.RunFrames(1);
		// Finger 3 ends while finger 4 begins at x 900: Gui sees both but leaves finger 4, which
		// Food then takes; Food still sees finger 3's Hold and Release.
		Host.SetTouches(Host.Touch(3, a + Vector2.one, TouchPhase.Ended), Host.Touch(4, b, TouchPhase.Began));
		Host.RunFrames(1);
		Host.SetTouches();
		Host.RunFrames(1);
		Assert.Equal(new[] {
			"gui 3 Press",
			"gui 3 Hold", "food 3 Hold " + (a + Vector2.one),
			"gui 3 Release", "gui 4 Press", "food took 4", "food 3 Release " + (a + Vector2.one) }, h.Log);
		// With Food removed, only Gui's line remains.
		TouchSystem.Instance.RemoveTouchDelegate(h.Food);
		h.Log.Clear();
		Host.SetTouches(Host.Touch(4, b, TouchPhase.Ended));
		Host.RunFrames(1);
		Assert.Equal(new[] { "gui 4 Release" }, h.Log);
	}

	[Fact]
	public void PooledTouchIsResetWhenANewFingerBegins()
	{
		Host.Reset();
		new GameObject("touch").AddComponent<TouchSystem>();
		Host.RunFrames(1);
		var pressed = new List<MTouch>();
		var seen = new List<string>();
		TouchSystem.Instance.AddTouchDelegate(ts =>
		{
			foreach (MTouch p in ts)
				if (p.State == MTouchState.Press)
					seen.Add(p.Index + " " + p.Used + " " + (p.UserData ?? "-") + " " + p.FramesDown + " " + p.StartPosition + " " + p.Position);
			MTouch t = TouchSystem.FilterTouch(ts, MTouchState.Press, _ => true, true);
			if (t == null)
				return;
			pressed.Add(t);
			t.UserData = "food";
		}, TouchWoosun.FOOD);
		var a = new Vector2(10f, 10f);
		var b = new Vector2(300f, 200f);
		Host.SetTouches(Host.Touch(0, a, TouchPhase.Began));
		Host.RunFrames(1);
		Host.SetTouches(Host.Touch(0, a + Vector2.one, TouchPhase.Stationary));
		// Three frames held must give FramesDown 3, and the static FilterTouch must find the same
		// object as a used Hold.
		Host.RunFrames(3);
		Assert.Equal(3, pressed[0].FramesDown);
		Assert.Same(pressed[0], TouchSystem.FilterTouch(MTouchState.Hold, t => t.Used));
		Host.SetTouches(Host.Touch(0, a + Vector2.one, TouchPhase.Ended));
		Host.RunFrames(1);
		// A new finger, index 5, must get the same pooled MTouch. Its first press must show Used
		// false, no UserData, FramesDown 0, and start and current positions both at b.
		Host.SetTouches(Host.Touch(5, b, TouchPhase.Began));
		Host.RunFrames(1);
		Assert.Same(pressed[0], pressed[1]);
		Assert.Equal(new[] { "0 False - 0 " + a + " " + a, "5 False - 0 " + b + " " + b }, seen);
		// A helper given a camera other than the main one takes its plane from that camera.
		TouchSystem.Instance.MainCamera = MainCamera(Vector3.zero);
		var other = Obj("other", new Vector3(0f, 0f, -5f)).AddComponent<Camera>();
		// The other camera is at z = -5, so depth 1 from it is z = -4; the plane-X helper must
		// return the requested x of -0.5.
		Assert.Equal(-4f, pressed[1].ScreenPositionAtDepthOnCameraPlane(1f, other).z, 3);
		Assert.Equal(-0.5f, pressed[1].ScreenPositionAtDepthOnPlaneX(-0.5f, other).x, 3);
	}

	[Fact]
	public void GameCameraEasesAndBecomesTheTouchCamera()
	{
		Host.Reset();
		new GameObject("touch").AddComponent<TouchSystem>();
		new GameObject("trayCam").AddComponent<Camera>().gameObject.AddComponent<SunbanCamera>();
		var gui = new GameObject("gui");
		gui.SetActive(false);
		gui.AddComponent<GuiJojulja>().enabled = false;
		gui.SetActive(true);
		new GameObject("frameRate").AddComponent<FrameRate>();
		// Creating FrameRate must set the target to 60.
		Assert.Equal(60, Application.targetFrameRate);
		var cam = MainCamera(new Vector3(0f, 1f, -10f));
		var gc = cam.gameObject.AddComponent<GameCamera>();
		Host.RunFrames(1);
		Assert.Same(cam, TouchSystem.Instance.MainCamera);
		Assert.Equal(23f, cam.fieldOfView);
		// Thirty frames of MoveX(2f) must bring x to 2 within 1e-3; thirty frames without it must
		// ease back to 0.
		for (int i = 0; i < 30; i++)
		{
			gc.MoveX(2f);
			Host.RunFrames(1);
		}
		Assert.Equal(new Vector3(2f, 1f, -10f), cam.transform.position, (x, y) => (x - y).magnitude < 1e-3f);
		Host.RunFrames(30);
		Assert.Equal(new Vector3(0f, 1f, -10f), cam.transform.position, (x, y) => (x - y).magnitude < 1e-3f);
		float want = cam.ScreenToWorldPoint(new Vector3(740f, 360f, 10f)).x;	// 100 pixels right of the centre, on the plane z = 0
		Assert.InRange(gc.ScreenToWorldPoint(new Vector2(740f, 360f), Vector3.zero).x, want - 0.005f, want + 0.005f);
	}

	[Theory]
	[InlineData(1920, 1080, 0.03125f, 0f)]
	[InlineData(1024, 768, 0f, 0.1f)]
	public void FixCamResFitsCamerasToFiveByThree(int w, int h, float barX, float barY)
	{
		Host.Reset();
		Host.SetScreen(w, h);
		var cam = MainCamera(Vector3.zero);
		var bar = new GameObject("bar");
		bar.AddComponent<Camera>();
		Host.MakePrefab(bar);
		var fix = new GameObject("fix").AddComponent<FixCamRes>();
		fix.m_objBackScissor = bar;
		fix.UpdateResolution();
		AssertRect(new Rect(barX, barY, 1f - 2f * barX, 1f - 2f * barY), cam.rect);
		Assert.Equal(5f / 3f, cam.aspect, 3);
		// Every camera except the main one must be a bar, exactly two, listed left then right or
		// bottom then top.
		var bars = System.Array.FindAll(Camera.allCameras, c => c != cam);
		Assert.Equal(2, bars.Length);
		AssertRect(barX > 0 ? new Rect(0f, 0f, barX, 1f) : new Rect(0f, 0f, 1f, barY), bars[0].rect);
		AssertRect(barX > 0 ? new Rect(1f - barX, 0f, barX, 1f) : new Rect(0f, 1f - barY, 1f, barY), bars[1].rect);
	}

	static void AssertRect(Rect e, Rect a)
	{
		Assert.Equal(new[] { e.x, e.y, e.width, e.height }, new[] { a.x, a.y, a.width, a.height }, (x, y) => Mathf.Abs(x - y) < 1e-4f);
	}

	[Fact]
	public void EffectsPlayOnceAndLoopsUntilStopped()
	{
		Host.Reset();
		var go = new GameObject("sound");
		go.AddComponent<SoriJojulja>();
		var bank = go.AddComponent<PicaSoriJungsim>();
		bank.FoodHit = new SoriHyogwa { Clip = new AudioClip { length = 0.5f }, Volume = 0.8f, Pitch = 1.2f };
		bank.JewsergiLoop = new SoriBanbok { Clip = new AudioClip { length = 0.2f } };
		// The effect plays at 0.8 * 0.5 = 0.4 volume with the bank's pitch, while the loop takes
		// the 0.7 passed in.
		SoriJeryo hit = Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FoodHit, 0.5f);
		SoriJeryo loop = Singleton<SoriJojulja>.Instance.PlayLoop(bank.JewsergiLoop, null, 0.7f);
		Assert.Same(bank.FoodHit.Clip, hit.Source.clip);
		Assert.True(hit.Source.isPlaying);
		Assert.Equal(0.4f, hit.Source.volume, 4);
		Assert.Equal(1.2f, hit.Source.pitch, 4);
		Assert.Equal(0.7f, loop.Source.volume, 4);
		// A second later the half-second hit must have stopped and the loop must still play until
		// StopAllEffects.
		Host.RunSeconds(1f);
		Assert.False(hit.Source.isPlaying);
		Assert.True(loop.Source.isPlaying);
		Singleton<SoriJojulja>.Instance.StopAllEffects();
		Assert.False(loop.Source.isPlaying);
	}
}
