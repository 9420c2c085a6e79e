// Builds the cream a piping bag squeezes onto a decoration. SetVertexList gives the nozzle's outline (read flat and
// scaled to unit size), SetRadius its size and divVal how many outline points make a ring. Each hit farther than
// minStep from the last adds a ring of the outline just above the surface, and the rings are joined into a tube
// in the space of the strand's object; a call with newStrand set starts a new strand.
using System.Collections.Generic;
using UnityEngine;

public class CreamController : Singleton<CreamController>
{
	public int divVal;
	public float minStep = 0.002f;

	private float radius;
	private List<Vector2> profile = new List<Vector2>();
	private List<Vector3> rings = new List<Vector3>();
	private Vector3 lastPoint;
	private Vector3 lastNormal;
	private bool hasLast;
	private Mesh mesh;

	public void SetRadius(float radius)
	{
		this.radius = radius;
	}

	public void SetVertexList(List<Vector3> vertices)
	{
		Vector3 c = Vector3.zero;
		foreach (Vector3 v in vertices)
			c += v;
		c = c / vertices.Count;

		// The outline's plane: its normal from the summed cross products, then two axes in it.
		Vector3 n = Vector3.zero;
		float max = 0;
		for (int i = 0; i < vertices.Count; i++)
		{
			n += Vector3.Cross(vertices[i] - c, vertices[(i + 1) % vertices.Count] - c);
			max = Mathf.Max(max, (vertices[i] - c).magnitude);
		}
		Vector3 u = (vertices[0] - c).normalized;
		Vector3 w = Vector3.Cross(n.normalized, u);

		profile.Clear();
		foreach (Vector3 v in vertices)
			profile.Add(new Vector2(Vector3.Dot(v - c, u), Vector3.Dot(v - c, w)) / max);
	}

	public Mesh PippingMesh(RaycastHit hit, GameObject go, bool newStrand)
	{
		if (newStrand)
		{
			mesh = new Mesh();
			rings.Clear();
			hasLast = false;
		}
		if (hasLast)
		{
			if ((hit.point - lastPoint).magnitude < minStep)
				return mesh;
			Vector3 dir = (hit.point - lastPoint).normalized;
			if (rings.Count == 0)
				AddRing(go.transform, lastPoint, lastNormal, dir);
			AddRing(go.transform, hit.point, hit.normal, dir);
			BuildMesh();
		}
		lastPoint = hit.point;
		lastNormal = hit.normal;
		hasLast = true;
		return mesh;
	}

	void AddRing(Transform t, Vector3 point, Vector3 normal, Vector3 dir)
	{
		Vector3 side = Vector3.Cross(normal, dir).normalized;
		Vector3 up = Vector3.Cross(dir, side);
		Vector3 center = point + normal * radius;
		for (int i = 0; i < divVal; i++)
			rings.Add(t.InverseTransformPoint(center + (side * profile[i].x + up * profile[i].y) * radius));
	}

	void BuildMesh()
	{
		List<int> tris = new List<int>();
		for (int r = divVal; r < rings.Count; r += divVal)
		{
			for (int i = 0; i < divVal; i++)
			{
				int a = r - divVal + i;
				int b = r - divVal + (i + 1) % divVal;
				tris.Add(a); tris.Add(a + divVal); tris.Add(b);
				tris.Add(b); tris.Add(a + divVal); tris.Add(b + divVal);
			}
		}
		mesh.Clear();
		mesh.vertices = rings.ToArray();
		mesh.triangles = tris.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
}
