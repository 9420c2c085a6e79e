/*
 * Keeps a GUI bar at a height derived from the screen and swallows presses that land on its small
 * collider. Start places it and registers OnTouch on the GUI touch layer, and OnTouch uses
 * TouchFilter to pick the press.
 */
using UnityEngine;
using System.Collections.Generic;

public class BannerBottomBar : MonoBehaviour
{
	MTouch touch;
	public Collider SmallCollider;

	// Use this for initialization
	void Start ()
	{
		// This is the screen point at full width and 15% of the height, e.g. (1920, 162) on a
		// 1920x1080 screen; only the y of its projection is used.
		var resolution = new Vector2 (Screen.width, Screen.height * 0.15f);
		var forward = Singleton<GUICamera>.Instance.getCam ().transform.forward;
		var p = Singleton<GUICamera>.Instance.getCam ().transform.position;
		var plane = new Plane (forward, p + forward * 0.3f);
		var ray = Singleton<GUICamera>.Instance.getCam ().ScreenPointToRay (resolution);
		float enter = 0.0f;
		plane.Raycast (ray, out enter);

		transform.position = new Vector3 (transform.position.x, ray.GetPoint (enter).y, transform.position.z);

		Singleton<TouchSystem>.Instance.AddTouchDelegate (OnTouch, TouchWoosun.GUI);
	}

	public void OnTouch (List<MTouch> touches)
	{
		if (touch == null) {
			touch = TouchSystem.FilterTouch (MTouchState.Press, TouchFilter, false);
			if (touch != null) {
				touch.Used = true;

				touch = null;
			}
		}
	}

	public void OnRelease ()
	{
	}

	protected bool TouchFilter (MTouch touch)
	{
		RaycastHit hit;

		return SmallCollider.Raycast (touch.ToRay (Singleton<GUICamera>.Instance.getCam ()), out hit, 1000.0f);
	}
}
