using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A spot on a kitchen plate holding plate foods and liquids. A long press on it hands its liquids to the finger
// (JubangLiquidFood.StartFullDrag), as SunbanJijum's long press does for a tray plate.
public class JubangPlateSpot : MonoBehaviour
{
	public List<JubangPlateFood> JpFoods = new List<JubangPlateFood>();
	public List<JubangLiquidFood> JpLiquidFoods = new List<JubangLiquidFood>();
	public Collider Col;

	MTouch foodTouch;

	void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	void OnTouch(List<MTouch> touches)
	{
		if (foodTouch != null || JpLiquidFoods.Count == 0)
			return;
		foodTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, false);
		if (foodTouch != null)
		{
			foodTouch.Used = true;
			StartCoroutine(LongPress());
		}
	}

	IEnumerator LongPress()
	{
		yield return new WaitForSeconds(0.1f);
		if (TouchSystem.FilterTouch(new List<MTouch> { foodTouch }, MTouchState.Hold, TouchFilter, true) != null)
		{
			foreach (JubangLiquidFood liquid in new List<JubangLiquidFood>(JpLiquidFoods))
				liquid.StartFullDrag(foodTouch);
		}
		foodTouch = null;
	}

	bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return Col.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.getCam()), out hit, 1000f);
	}
}
