// The liquid shown in a pack or can pouring over the frying pan: SetFade lets it fade out, then hides it.
using UnityEngine;

public class HuraiPanWater : MonoBehaviour
{
	public float fadeSpeed = 3f;

	private Renderer rend;
	private bool isFading;

	void Start()
	{
		rend = GetComponent<Renderer>();
	}

	void Update()
	{
		if (!isFading || !rend.enabled)
			return;
		Color c = rend.material.color;
		c.a = Mathf.Lerp(c.a, 0f, Time.deltaTime * fadeSpeed);
		rend.material.color = c;
		rend.enabled = c.a > 0.01f;
	}

	public void SetFade()
	{
		isFading = true;
	}
}
