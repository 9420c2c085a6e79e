/*
 * At start, moves the object under a screen point a quarter of the way up, projected onto a
 * camera-facing plane at the object's z distance; its z is kept.
 */
using UnityEngine;

public class ExitButton : MonoBehaviour
{
	public bool isExit;

	public bool isOk;

	public Camera cam;

	public void Start()
	{
		// The exit button sits one sixth of the width right of center, any other button left.
		// Example: width 1920 gives x 1280 or 640.
		Vector2 screenPoint = (!isExit) ? new Vector2(Screen.width / 2 - Screen.width / 6, Screen.height / 4) : new Vector2(Screen.width / 2 + Screen.width / 6, Screen.height / 4);
		Vector3 forward = cam.transform.forward;
		Vector3 position = cam.transform.position;
		Plane plane = new Plane(forward, position + forward * Mathf.Abs(base.transform.position.z - position.z));
		Ray ray = cam.ScreenPointToRay(screenPoint);
		float enter = 0f;
		plane.Raycast(ray, out enter);
		base.transform.position = new Vector3(ray.GetPoint(enter).x, ray.GetPoint(enter).y, base.transform.position.z);
	}
}
