/*
 * Init sets the instance, colour, scale and layer. Update eases the grow-in scale, Render draws
 * through the instance, and Fill plays the flow clip before taking the cooked colour.
 */
using System;
using System.Collections;
using UnityEngine;

// The game object of a liquid in a tool: its target colour, its grow-in scale, its drawing and the bowl's fill.
public class LiquidFoodGameObject : MonoBehaviour
{
	public LiquidFoodInstance Instance;

	[HideInInspector]
	public Transform trans;

	[HideInInspector]
	public LiquidDrag drag;

	[HideInInspector]
	public Color tgColor;

	[HideInInspector]
	public bool destroying;

	[HideInInspector]
	public bool dragDisable;

	[HideInInspector]
	public bool attachScaleDisable;

	private Vector3 Scale;

	private float attachScale = 1f;

	private bool started;

	private void Start()
	{
		// This guard lets Init and Fill call Start early to cache the transform, and keeps Unity's
		// own later call from resetting Scale.
		if (started)
		{
			return;
		}
		started = true;
		trans = base.transform;
		drag = GetComponent<LiquidDrag>();
		Scale = trans.localScale;
	}

	internal void Init(Color color, LiquidFoodInstance instance, Vector3 scale, bool quickInit, IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
	{
		Start();
		Instance = instance;
		tgColor = color;
		// The given scale multiplies the prefab scale per axis: (1,2,1) by (0.5,0.5,0.5) gives
		// (0.5,1,0.5).
		Scale = Maegae3.UnitaryMul(Scale, scale);
		// A non-quick start begins at 0.2. Update then moves it towards 1, to about 0.33 after one
		// frame at 60 fps.
		attachScale = quickInit ? 1f : 0.2f;
		trans.localScale = Scale * attachScale;
		base.gameObject.layer = layer;
	}

	internal bool CheckValidObject()
	{
		// An object is valid only while it is not destroying and its instance still points back to
		// it.
		return !destroying && Instance != null && Instance.Object == this;
	}

	public void Render(ref int renderQueue)
	{
		Matrix4x4 m = trans.localToWorldMatrix;
		Instance.RootRender(ref m, base.gameObject.layer, ref renderQueue);
	}

	private void Update()
	{
		if (attachScaleDisable)
		{
			return;
		}
		attachScale = Mathf.Lerp(attachScale, 1f, Time.deltaTime * 10f);
		trans.localScale = Scale * attachScale;
	}

	private IEnumerator Fill()
	{
		Start();
		Animation anim = GetComponent<Animation>();
		anim.Play("flow");
		yield return new WaitForSeconds(anim.GetClip("flow").length);
		// Once the clip length has passed, the target colour becomes the instance's cooked colour.
		tgColor = Instance.GetColor();
	}
}
