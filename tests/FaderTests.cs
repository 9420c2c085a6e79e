/*
 * Tests the fader and the exit from the restaurant hub by advancing simulated time with Host.
 * MakeFader builds a fader over one quad that has a transparent material. The tests then check the
 * quad's alpha, the fadeing flag and how often FadedToWhite fires. The exit test checks the Escape
 * key and a home-button tap in turn. The last test reads TouchSystem's private handler list.
 */
using UnityEngine;
using Xunit;

public class FaderTests
{
	internal static FadingJojulja MakeFader(float lerpTime)
	{
		var quad = new GameObject("fadeQuad");
		quad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		var go = new GameObject("fader");
		// The object stays inactive while its fields are set, so the Awake and OnEnable calls made
		// on activation already see FadeTransforms and LerpTime.
		go.SetActive(false);
		var fader = go.AddComponent<FadingJojulja>();
		fader.FadeTransforms = new[] { quad.transform };
		fader.LerpTime = lerpTime;
		go.SetActive(true);
		return fader;
	}

	[Fact]
	public void FadeToWhiteLerpsOverLerpTimeAndFiresOnce()
	{
		Host.Reset();
		var fader = MakeFader(1f);
		var mat = fader.FadeTransforms[0].GetComponent<Renderer>().material;
		int fired = 0;
		fader.FadedToWhite += () => fired++;
		fader.FadeToWhite();
		// With LerpTime 1, half a second in puts alpha near halfway, hence 0.4 to 0.6, and the
		// event has not fired.
		Host.RunSeconds(0.5f);
		Assert.InRange(mat.color.a, 0.4f, 0.6f);
		Assert.True(fader.fadeing);
		Assert.Equal(0, fired);
		// This makes 1.5 s in all, past the 1 s lerp, so alpha is 1 to three decimals and the
		// event has fired exactly once.
		Host.RunSeconds(1f);
		Assert.Equal(1f, mat.color.a, 3);
		Assert.False(fader.fadeing);
		Assert.Equal(1, fired);
	}

	[Fact]
	public void FadeToBlackEndsBlack()
	{
		Host.Reset();
		var fader = MakeFader(0.5f);
		fader.FadeToBlack();
		// One second is twice the 0.5 s lerp, so the fade is over and the whole colour, alpha
		// included, equals black.
		Host.RunSeconds(1f);
		Assert.Equal(Color.black, fader.FadeTransforms[0].GetComponent<Renderer>().material.color);
	}

	[Fact]
	public void BackKeyAndHomeButtonSaveLastTimeFadeAndLoadDoip()
	{
		foreach (bool key in new[] { true, false })
		{
			Host.Reset();
			Host.RegisterScene("Doip", () => { });
			var gui = ToolSwitchingAndRestaurantHudTests.Hub(SceneLoader.SceneList.Sikdang);
			Host.RunSeconds(1f);
			if (key)
				Host.PressKey(KeyCode.Escape);
			else
			{
				Vector2 p = GUICamera.Instance.getCam().WorldToScreenPoint(gui.homeButton.transform.GetChild(0).position);
				Host.SetTouches(Host.Touch(0, p, TouchPhase.Began));
			}
			Host.RunFrames(1);
			// Touches are cleared after one frame so the Began touch is not seen again.
			Host.SetTouches();
			Assert.True(PlayerPrefs.HasKey("LastTime"));
			Host.RunSeconds(0.3f);
			Assert.True(PicaJojulja.Instance.FadingJojulja.fadeing);
			Assert.Empty(Host.LoadedLevels.FindAll(l => l == "Doip"));
			Host.RunSeconds(1f);
			Assert.Single(Host.LoadedLevels.FindAll(l => l == "Doip"));
			Assert.Null(Object.FindObjectOfType<GuiJojulja>());
		}
	}

	[Fact]
	public void ADestroyedHomeButtonLeavesTheTouchSystem()
	{
		Host.Reset();
		var gui = ToolSwitchingAndRestaurantHudTests.Hub(SceneLoader.SceneList.Sikdang);
		Host.RunSeconds(1f);
		// Reading the same list object again after the destroy shows the live count.
		var handlers = (System.Collections.IList)typeof(TouchSystem).GetField("delegates", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(TouchSystem.Instance);
		int count = handlers.Count;
		Object.Destroy(gui.homeButton);
		Host.RunFrames(1);
		Assert.Equal(count - 1, handlers.Count);
	}
}
