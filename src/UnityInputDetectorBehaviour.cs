/*
 * A title-screen button: when a new touch's ray from the main camera first hits this object's
 * collider, raises OnTouch with the touch filled in. Only the nearest collider under the finger
 * answers, so a popup's button does not also press what lies behind it.
 */
using UnityEngine;

public class UnityInputDetectorBehaviour : MonoBehaviour
{
	public delegate void OnTouchHandler(UnityInputDetectorTouch touch);

	public event OnTouchHandler OnTouch;

	private Collider col;

	void Start()
	{
		col = GetComponent<Collider>();
	}

	void Update()
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase != TouchPhase.Began)
				continue;
			Camera cam = Camera.main;
			Ray ray = cam.ScreenPointToRay(touch.position);
			RaycastHit hit;
			if (!Physics.Raycast(ray, out hit) || hit.collider != col)
				continue;
			if (OnTouch != null)
			{
				UnityInputDetectorTouch detected = new UnityInputDetectorTouch();
				detected.fingerId = touch.fingerId;
				detected.position = touch.position;
				detected.source = this;
				detected.worldPosition = hit.point;
				detected.camera = cam;
				detected.ray = ray;
				OnTouch(detected);
			}
		}
	}
}
