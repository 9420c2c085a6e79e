/*
 * Singleton that records its starting height as Y and draws a red 2000-unit horizontal gizmo line
 * through itself in the editor.
 */
using UnityEngine;

public class GroundMarker : Singleton<GroundMarker> 
{
	[HideInInspector]
	public float Y;
	
	void Start()
	{
		Y = transform.position.y;
	}
	
	void OnDrawGizmos()
	{
		Vector3 pt1 = transform.position;
		pt1.x -= 1000;
		Vector3 pt2 = transform.position;
		pt2.x += 1000;
		Gizmos.color = Color.red;
		Gizmos.DrawLine(pt1, pt2);
	}
}
