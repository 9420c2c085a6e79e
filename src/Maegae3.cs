// Vector3 helpers.
using UnityEngine;

public static class Maegae3
{
	public static Vector3 New(Vector2 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}

	/// <summary>
	/// Replaces only y: (1,2,3).NewY(0) gives (1,0,3).
	/// </summary>
	public static Vector3 NewY(this Vector3 v, float y)
	{
		return new Vector3(v.x, y, v.z);
	}

	// Component-wise product.
	public static Vector3 UnitaryMul(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}
}
