/*
 * Start registers OnTouch at GUI priority and OnDestroy removes it. Update eases the sprite's
 * alpha toward the isOn target. A press that hits col flips GuiJojulja.isReceipeOpen and shows or
 * hides the recipe panel to match. buttonOff both fades the button and makes it ignore taps.
 */
using UnityEngine;
using System.Collections.Generic;

// Restaurant recipe button: fades out while the fridge is open; a tap shows or hides the recipe panel.
public class RecipeUI : MonoBehaviour
{
	public Collider col;
	public SpriteRenderer sprite;
	public GameObject recipe;

	bool isOn = true;
	float alpha = 1f;

	void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	void Update()
	{
		// At 60 fps, deltaTime × 10 is about 0.17, so alpha closes about a sixth of the gap each
		// frame.
		alpha = Mathf.Lerp(alpha, isOn ? 1f : 0f, Time.deltaTime * 10f);
		sprite.color = new Color(1f, 1f, 1f, alpha);
	}

	void OnTouch(List<MTouch> touches)
	{
		if (!isOn)
			return;
		MTouch touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);
		if (touch == null)
			return;
		// Marking the press Used keeps delegates called later from taking it through their Press
		// filters.
		touch.Used = true;
		GuiJojulja gui = Singleton<GuiJojulja>.Instance;
		gui.isReceipeOpen = !gui.isReceipeOpen;
		recipe.SetActive(gui.isReceipeOpen);
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.ToolBackButton, 1f);
	}

	public void buttonOn()
	{
		isOn = true;
	}

	public void buttonOff()
	{
		isOn = false;
	}

	bool TouchFilter(MTouch t)
	{
		RaycastHit hit;
		return col.Raycast(t.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
	}
}
