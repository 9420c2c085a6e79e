// Vector2 from a Vector3: New keeps x and y, NewY keeps x and z (the ground plane).
using UnityEngine;

public static class Maegae2
{
	public static Vector2 New(Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}

	public static Vector2 NewY(this Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}
}
