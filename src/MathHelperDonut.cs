// Maths and object helpers shared by the tools.
using UnityEngine;

public static class MathHelperDonut
{
	// Maps value from the range from1..to1 onto from2..to2, without clamping.
	public static float Remap(float value, float from1, float to1, float from2, float to2)
	{
		return from2 + (value - from1) / (to1 - from1) * (to2 - from2);
	}

	// Maps value from 0..1 onto from..to, without clamping.
	public static float Remap01(float value, float from, float to)
	{
		return from + value * (to - from);
	}

	public static void ChangeLayersRecursively(Transform root, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		root.gameObject.layer = layer;
		foreach (Transform child in root)
			ChangeLayersRecursively(child, layerName);
	}

	// A copy of the mesh that can be changed without touching the original.
	public static Mesh Clone(this Mesh mesh)
	{
		Mesh copy = new Mesh();
		copy.vertices = mesh.vertices;
		copy.normals = mesh.normals;
		copy.uv = mesh.uv;
		copy.colors32 = mesh.colors32;
		copy.subMeshCount = mesh.subMeshCount;
		for (int i = 0; i < mesh.subMeshCount; i++)
			copy.SetTriangles(mesh.GetIndices(i), i);
		return copy;
	}
}
