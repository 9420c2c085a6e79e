/*
 * Consumes presses that land on SmallCollider by marking them Used, at the TouchWoosun.GUI
 * priority. The touch is cleared within the same call, so each call can claim a fresh press.
 */
using System.Collections.Generic;
using UnityEngine;

public class NangjangBottomBar : MonoBehaviour
{
	private MTouch touch;

	public Collider SmallCollider;

	private void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(this.OnTouch, TouchWoosun.GUI);
	}

	public void OnTouch(List<MTouch> touches)
	{
		if (this.touch != null)
		{
			return;
		}
		// TouchFilter both checks the touch state and raycasts the collider.
		this.touch = TouchSystem.FilterTouch(MTouchState.Press, this.TouchFilter, false);
		if (this.touch == null)
		{
			return;
		}
		this.touch.Used = true;
		this.touch = null;
	}

	private bool TouchFilter(MTouch newTouch)
	{
		Ray ray = newTouch.ToRay();
		RaycastHit hit;
		// The ray is tested only against SmallCollider, up to 1000 units.
		return newTouch.State != MTouchState.Release && this.SmallCollider.Raycast(ray, out hit, 1000f);
	}
}
