// The juice in the juicer cup: StartFilling shows it and raises its level while the juicer runs, StopFilling holds
// it, InitFilling empties the cup. Its colour eases toward UpdateColor's, and each spice shake nudges it.
using UnityEngine;

public class CupWater : Singleton<CupWater>
{
	public float fillSpeed = 0.5f;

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
		InitFilling();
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

	public void InitFilling()
	{
		isFillStart = false;
		level = 0;
		rend.enabled = false;
	}

	public void UpdateColor(Color color)
	{
		colorTarget = color;
	}

	public void RootAddSpiceSplat(Color color)
	{
		// 5% toward the spice, keeping the juice's alpha.
		color.a = colorTarget.a;
		colorTarget = Color.Lerp(colorTarget, color, 0.05f);
	}
}
