/*
 * Plain data for one touch: finger, screen and world position, camera and ray.
 */
using UnityEngine;

public class UnityInputDetectorTouch
{
	public int fingerId;
	public Vector2 position;
	public UnityInputDetectorBehaviour source;
	public Vector3 worldPosition;
	public Camera camera;
	public Ray ray;
}
