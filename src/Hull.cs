using System.Collections.Generic;
using UnityEngine;

// Mesh cutting for the knife: the mesh as a triangle list, split by planes into closed pieces.
public class Hull
{
	struct Vert
	{
		public Vector3 p, n;
		public Vector2 uv;
	}

	readonly List<Vert> tris;

	public bool IsEmpty { get { return tris.Count == 0; } }

	Hull(List<Vert> tris)
	{
		this.tris = tris;
	}

	public Hull(Mesh mesh)
	{
		tris = new List<Vert>();
		Vector3[] v = mesh.vertices, n = mesh.normals;
		Vector2[] uv = mesh.uv;
		int[] idx = mesh.triangles;
		for (int t = 0; t + 2 < idx.Length; t += 3)
		{
			Vector3 face = Vector3.Cross(v[idx[t + 1]] - v[idx[t]], v[idx[t + 2]] - v[idx[t]]).normalized;
			for (int k = 0; k < 3; k++)
			{
				int i = idx[t + k];
				tris.Add(new Vert { p = v[i], n = i < n.Length ? n[i] : face, uv = i < uv.Length ? uv[i] : Vector2.zero });
			}
		}
	}

	// a gets the triangles on the normal's side of the plane, b the rest; with fillCut each gets a cap over the cut.
	public void Split(Vector3 localPointOnPlane, Vector3 localPlaneNormal, bool fillCut, out Hull a, out Hull b)
	{
		List<Vert> front = new List<Vert>(), back = new List<Vert>(), cut = new List<Vert>();
		float[] d = new float[3];
		for (int t = 0; t < tris.Count; t += 3)
		{
			for (int k = 0; k < 3; k++)
				d[k] = Vector3.Dot(tris[t + k].p - localPointOnPlane, localPlaneNormal);
			Clip(t, d, front, back, cut);
		}
		if (fillCut && cut.Count > 0)
		{
			Vert c = new Vert();
			foreach (Vert v in cut)
			{
				c.p += v.p;
				c.uv += v.uv;
			}
			c.p /= cut.Count;
			c.uv /= cut.Count;
			for (int i = 0; i < cut.Count; i += 2)
			{
				AddCap(front, c, cut[i], cut[i + 1], -localPlaneNormal);
				AddCap(back, c, cut[i + 1], cut[i], localPlaneNormal);
			}
		}
		a = new Hull(front);
		b = new Hull(back);
	}

	// Clips one triangle; the cut list gets its crossing points as (enter, exit) pairs in the mesh's winding.
	void Clip(int t, float[] d, List<Vert> front, List<Vert> back, List<Vert> cut)
	{
		List<Vert> pf = new List<Vert>(4), pb = new List<Vert>(4);
		Vert enter = new Vert(), exit = new Vert();
		for (int i = 0; i < 3; i++)
		{
			int j = (i + 1) % 3;
			Vert vi = tris[t + i];
			if (d[i] >= 0f)
				pf.Add(vi);
			else
				pb.Add(vi);
			if ((d[i] >= 0f) != (d[j] >= 0f))
			{
				Vert vj = tris[t + j];
				float s = d[i] / (d[i] - d[j]);
				Vert x = new Vert { p = Vector3.Lerp(vi.p, vj.p, s), n = Vector3.Lerp(vi.n, vj.n, s).normalized, uv = Vector2.Lerp(vi.uv, vj.uv, s) };
				pf.Add(x);
				pb.Add(x);
				if (d[i] >= 0f)
					exit = x;
				else
					enter = x;
			}
		}
		Fan(pf, front);
		Fan(pb, back);
		if (pf.Count > 0 && pb.Count > 0)
		{
			cut.Add(enter);
			cut.Add(exit);
		}
	}

	static void Fan(List<Vert> poly, List<Vert> outTris)
	{
		for (int i = 1; i + 1 < poly.Count; i++)
		{
			outTris.Add(poly[0]);
			outTris.Add(poly[i]);
			outTris.Add(poly[i + 1]);
		}
	}

	static void AddCap(List<Vert> outTris, Vert c, Vert a, Vert b, Vector3 normal)
	{
		c.n = a.n = b.n = normal;
		outTris.Add(c);
		outTris.Add(a);
		outTris.Add(b);
	}

	// Cuts out the part within radius of center (an octagonal prism along z): separated is inside, remaining the rest.
	public void Piece(Vector3 center, float radius, out Hull separated, out Hull remaining)
	{
		separated = this;
		List<Vert> rest = new List<Vert>();
		for (int k = 0; k < 8; k++)
		{
			float angle = k * Mathf.PI / 4f;
			Vector3 n = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
			Hull outside, inside;
			separated.Split(center + n * radius, n, true, out outside, out inside);
			rest.AddRange(outside.tris);
			separated = inside;
		}
		remaining = new Hull(rest);
	}

	public Mesh GetMesh()
	{
		int count = tris.Count;
		Vector3[] v = new Vector3[count], n = new Vector3[count];
		Vector2[] uv = new Vector2[count];
		int[] idx = new int[count];
		for (int i = 0; i < count; i++)
		{
			v[i] = tris[i].p;
			n[i] = tris[i].n;
			uv[i] = tris[i].uv;
			idx[i] = i;
		}
		Mesh mesh = new Mesh();
		mesh.vertices = v;
		mesh.normals = n;
		mesh.uv = uv;
		mesh.triangles = idx;
		mesh.RecalculateBounds();
		return mesh;
	}
}
