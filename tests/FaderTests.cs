using UnityEngine;
using Xunit;

public class FaderTests
{
	static FadingJojulja MakeFader(float lerpTime)
	{
		var quad = new GameObject("fadeQuad");
		quad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		var go = new GameObject("fader");
		go.SetActive(false);
		var fader = go.AddComponent<FadingJojulja>();
		fader.FadeTransforms = new[] { quad.transform };
		fader.LerpTime = lerpTime;
		go.SetActive(true);
		return fader;
	}

	[Fact]
	public void Job5_FadeToWhiteLerpsOverLerpTimeAndFiresOnce()
	{
		Host.Reset();
		var fader = MakeFader(1f);
		var mat = fader.FadeTransforms[0].GetComponent<Renderer>().material;
		int fired = 0;
		fader.FadedToWhite += () => fired++;
		fader.FadeToWhite();
		Host.RunSeconds(0.5f);
		Assert.InRange(mat.color.a, 0.4f, 0.6f);
		Assert.True(fader.fadeing);
		Assert.Equal(0, fired);
		Host.RunSeconds(1f);
		Assert.Equal(1f, mat.color.a, 3);
		Assert.False(fader.fadeing);
		Assert.Equal(1, fired);
	}
}
