// A stand-in for the Unity engine: colliders and exact ray casts in world space (no physics simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Collider collider => m_Collider;
		public Transform transform => m_Collider != null ? m_Collider.transform : null;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public Bounds bounds => WorldBounds();
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			return enabled && gameObject.activeInHierarchy && Cast(ray.origin, ray.direction, maxDistance, 0f, out hitInfo);
		}
		internal virtual bool Cast(Vector3 o, Vector3 d, float max, float r, out RaycastHit h) { h = default; return false; }
		internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
		internal bool Hit(float t, Vector3 p, Vector3 n, float max, out RaycastHit h)
		{
			h = new RaycastHit { m_Collider = this, point = p, normal = n, distance = t };
			return t <= max;
		}
		internal static Bounds Around(IEnumerable<Vector3> ps)
		{
			Vector3 lo = Vector3.one * float.MaxValue, hi = -lo;
			foreach (Vector3 p in ps) { lo = Vector3.Min(lo, p); hi = Vector3.Max(hi, p); }
			return lo.x > hi.x ? default : new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override bool Cast(Vector3 o, Vector3 d, float max, float r, out RaycastHit h)
		{
			h = default;
			Matrix4x4 m = transform.localToWorldMatrix, w = m.inverse;
			Vector3 lo = w.MultiplyPoint(o), ld = w.MultiplyVector(d);
			float tin = float.NegativeInfinity, tout = float.PositiveInfinity; int axis = 0; float sign = 1f;
			for (int i = 0; i < 3; i++)
			{
				Vector3 e = Vector3.zero; e[i] = 1f;
				float half = Mathf.Abs(size[i]) * 0.5f + r / Mathf.Max(m.MultiplyVector(e).magnitude, 1e-12f);
				float a = center[i] - half, b = center[i] + half;
				if (Mathf.Abs(ld[i]) < 1e-12f) { if (lo[i] < a || lo[i] > b) return false; continue; }
				float t1 = (a - lo[i]) / ld[i], t2 = (b - lo[i]) / ld[i];
				float s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tin) { tin = t1; axis = i; sign = s; }
				if (t2 < tout) tout = t2;
			}
			if (tin > tout || tout < 0f) return false;
			if (tin < 0f) return r > 0f && Hit(0f, Vector3.zero, -d, max, out h);
			Vector3 ea = Vector3.zero, eb = Vector3.zero, ec = Vector3.zero;
			ea[axis] = 1f; eb[(axis + 1) % 3] = 1f; ec[(axis + 2) % 3] = 1f;
			Vector3 n = Vector3.Cross(m.MultiplyVector(eb), m.MultiplyVector(ec)).normalized;
			if (Vector3.Dot(n, m.MultiplyVector(ea)) * sign < 0f) n = -n;
			return Hit(tin, o + d * tin - n * r, n, max, out h);
		}
		internal override Bounds WorldBounds()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			var ps = new List<Vector3>();
			for (int i = 0; i < 8; i++)
				ps.Add(m.MultiplyPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return Around(ps);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		internal override bool Cast(Vector3 o, Vector3 d, float max, float r, out RaycastHit h)
		{
			h = default;
			Vector3 c = transform.TransformPoint(center), oc = o - c;
			float rad = WorldRadius + r, b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - rad * rad;
			if (cc > 0f && b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f) return r > 0f && Hit(0f, Vector3.zero, -d, max, out h);
			Vector3 n = (o + d * t - c) / rad;
			return Hit(t, o + d * t - n * r, n, max, out h);
		}
		internal override Bounds WorldBounds() => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius));
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		internal override bool Cast(Vector3 o, Vector3 d, float max, float r, out RaycastHit h)
		{
			h = default;
			if (sharedMesh == null) return false;
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3[] v = sharedMesh.v.Select(p => m.MultiplyPoint(p)).ToArray();
			float best = float.PositiveInfinity; Vector3 bp = Vector3.zero, bn = Vector3.zero;
			foreach (int[] sub in sharedMesh.subs)
				for (int i = 0; i + 2 < sub.Length; i += 3)
				{
					Vector3 a = v[sub[i]], b = v[sub[i + 1]], c = v[sub[i + 2]];
					Vector3 n = Vector3.Cross(b - a, c - a);
					if (n.sqrMagnitude < 1e-20f || Vector3.Dot(n, d) >= 0f) continue;
					n = n.normalized;
					float dn = Vector3.Dot(n, d), t = Vector3.Dot(a - o, n) / dn;
					Vector3 p = o + d * t;
					if (t >= 0f && t < best && Closest(p, a, b, c) == p) { best = t; bp = p; bn = n; }
					if (r <= 0f) continue;
					t = (r - Vector3.Dot(o - a, n)) / dn;
					p = o + d * t;
					Vector3 q = Closest(p, a, b, c);
					if ((p - q).magnitude > r * 1.0001f)
					{
						for (int k = 0; k < 8; k++) { p = o + d * Vector3.Dot(q - o, d); q = Closest(p, a, b, c); }
						float e = (p - q).magnitude;
						if (e > r * 1.0001f) continue;
						t = Vector3.Dot(q - o, d) - Mathf.Sqrt(r * r - Mathf.Min(e * e, r * r));
					}
					if (t >= 0f && t < best) { best = t; bp = q; bn = n; }
				}
			return best < float.PositiveInfinity && Hit(best, bp, bn, max, out h);
		}
		static Vector3 Closest(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 ab = b - a, ac = c - a, ap = p - a;
			float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
			if (d1 <= 0f && d2 <= 0f) return a;
			Vector3 bp = p - b; float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
			if (d3 >= 0f && d4 <= d3) return b;
			float vc = d1 * d4 - d3 * d2;
			if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
			Vector3 cp = p - c; float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
			if (d6 >= 0f && d5 <= d6) return c;
			float vb = d5 * d2 - d1 * d6;
			if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
			float va = d3 * d6 - d5 * d4;
			if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			float den = 1f / (va + vb + vc);
			return a + ab * (vb * den) + ac * (vc * den);
		}
		internal override Bounds WorldBounds()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			return sharedMesh == null ? base.WorldBounds() : Around(sharedMesh.v.Select(p => m.MultiplyPoint(p)));
		}
	}

	public struct LayerMask
	{
		int m_Mask;
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "tool", "tray", "decoObj", "", "", "", "", "", "decoCream" };
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] all = Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : default;
			return all.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction.normalized, 0f, maxDistance, layerMask);
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction.normalized, radius, maxDistance, layerMask);
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray.origin, ray.direction, radius, maxDistance, layerMask);

		static RaycastHit[] Cast(Vector3 o, Vector3 d, float r, float max, int mask)
		{
			var hits = new List<RaycastHit>();
			foreach (GameObject go in Host.AllGameObjects())
				if (go.activeInHierarchy && (mask & (1 << go.layer)) != 0)
					foreach (Collider c in go.transform.GetComponents<Collider>())
						if (c.enabled && c.Cast(o, d, max, r, out RaycastHit h)) hits.Add(h);
			// Hits are sorted nearest first here; Unity's RaycastAll and SphereCastAll return hits
			// in no particular order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; set; }
	}
}
