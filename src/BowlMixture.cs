// The mixture in the stove's bowl: StartFilling shows it and raises its level while the stove cooks, StopFilling
// holds it; its colour eases toward UpdateColor's.
using UnityEngine;

public class BowlMixture : Singleton<BowlMixture>
{
	public float fillSpeed = 0.3f;

	private Renderer rend;
	private Material mat;
	private Vector3 orgScale;
	private Color currentColor;
	private Color colorTarget;
	private float level;
	private bool isFillStart;

	void Start()
	{
		rend = GetComponent<Renderer>();
		mat = rend.material;
		currentColor = colorTarget = mat.color;
		orgScale = transform.localScale;
		rend.enabled = false;
	}

	void Update()
	{
		if (isFillStart)
			level = Mathf.Min(1f, level + fillSpeed * Time.deltaTime);
		transform.localScale = new Vector3(orgScale.x, orgScale.y * level, orgScale.z);

		currentColor = Color.Lerp(currentColor, colorTarget, 3f * Time.deltaTime);
		mat.color = currentColor;
	}

	public void StartFilling()
	{
		rend.enabled = true;
		isFillStart = true;
	}

	public void StopFilling()
	{
		isFillStart = false;
	}

	public void UpdateColor(Color color)
	{
		colorTarget = color;
	}
}
