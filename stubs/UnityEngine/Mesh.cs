// A stand-in for the Unity engine: mesh data (getters hand out copies, setters keep copies) and the components that hold meshes.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Mesh : Object
	{
		internal Vector3[] v = new Vector3[0], n = new Vector3[0];
		internal Vector2[] uv0 = new Vector2[0];
		internal Color32[] c32 = new Color32[0];
		internal int[][] subs = { new int[0] };
		static T[] Cp<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
		public Vector3[] vertices { get => Cp(v); set => v = Cp(value); }
		public Vector3[] normals { get => Cp(n); set => n = Cp(value); }
		public Vector2[] uv { get => Cp(uv0); set => uv0 = Cp(value); }
		public Color32[] colors32 { get => Cp(c32); set => c32 = Cp(value); }
		/// <summary>
		/// Indices are stored without any check against vertexCount; Unity rejects a triangle list
		/// that refers to vertices past the end of the vertex array and reports an error.
		/// </summary>
		public int[] triangles { get => subs.SelectMany(s => s).ToArray(); set { subs = new[] { Cp(value) }; RecalculateBounds(); } }
		public int subMeshCount
		{
			get => subs.Length;
			set { int old = subs.Length; Array.Resize(ref subs, value); for (int i = old; i < value; i++) subs[i] = new int[0]; }
		}
		public int vertexCount => v.Length;
		public Bounds bounds { get; set; }
		public int[] GetIndices(int submesh) => Cp(subs[submesh]);
		public void SetTriangles(int[] triangles, int submesh) { subs[submesh] = Cp(triangles); RecalculateBounds(); }
		public void RecalculateBounds() => bounds = v.Length == 0 ? default : Collider.Around(v);
		public void RecalculateNormals()
		{
			var acc = new Vector3[v.Length];
			foreach (int[] s in subs)
				for (int i = 0; i + 2 < s.Length; i += 3)
				{
					Vector3 f = Vector3.Cross(v[s[i + 1]] - v[s[i]], v[s[i + 2]] - v[s[i]]);
					acc[s[i]] += f; acc[s[i + 1]] += f; acc[s[i + 2]] += f;
				}
			n = acc.Select(a => a.normalized).ToArray();
		}
		/// <summary>
		/// Does nothing here; in Unity it only hints that the mesh buffers will change often.
		/// </summary>
		public void MarkDynamic() { }
		public void Clear() { v = new Vector3[0]; n = new Vector3[0]; uv0 = new Vector2[0]; c32 = new Color32[0]; subs = new[] { new int[0] }; bounds = default; }
		internal Mesh Copy() => new Mesh { name = name + " Instance", v = Cp(v), n = Cp(n), uv0 = Cp(uv0), c32 = Cp(c32), subs = subs.Select(Cp).ToArray(), bounds = bounds };
	}

	public class MeshFilter : Component
	{
		Mesh m; int? owner;
		public Mesh sharedMesh { get => m; set { m = value; owner = null; } }
		public Mesh mesh
		{
			get
			{
				if (m == null) m = new Mesh();
				else if (owner != GetInstanceID()) m = m.Copy();
				owner = GetInstanceID();
				return m;
			}
			set { m = value; owner = GetInstanceID(); }
		}
	}
}
