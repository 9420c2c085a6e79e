// A stand-in for the Unity engine: Plane, Ray, Bounds, Rect.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Plane
	{
		Vector3 n;
		float d;
		public Plane(Vector3 inNormal, Vector3 inPoint) { n = inNormal.normalized; d = -Vector3.Dot(n, inPoint); }
		public Plane(Vector3 inNormal, float d) { n = inNormal.normalized; this.d = d; }
		public Vector3 normal { get => n; set => n = value; }
		public float distance { get => d; set => d = value; }
		public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(n, p) + d;
		public bool Raycast(Ray ray, out float enter)
		{
			float v = Vector3.Dot(ray.direction, n);
			if (Mathf.Approximately(v, 0f)) { enter = 0f; return false; }
			enter = -GetDistanceToPoint(ray.origin) / v;
			return enter > 0f;
		}
		public override string ToString() => $"(normal:{n}, distance:{d.ToString("F1", CultureInfo.InvariantCulture)})";
	}

	public struct Ray
	{
		Vector3 o, dir;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; dir = direction.normalized; }
		public Vector3 origin { get => o; set => o = value; }
		public Vector3 direction { get => dir; set => dir = value.normalized; }
		public Vector3 GetPoint(float distance) => o + dir * distance;
		public override string ToString() => $"Origin: {o}, Dir: {dir}";
	}

	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 c, e;
		public Bounds(Vector3 center, Vector3 size) { c = center; e = size * 0.5f; }
		public Vector3 center { get => c; set => c = value; }
		public Vector3 extents { get => e; set => e = value; }
		public Vector3 size { get => e * 2f; set => e = value * 0.5f; }
		public Vector3 min { get => c - e; set => SetMinMax(value, max); }
		public Vector3 max { get => c + e; set => SetMinMax(min, value); }
		public void SetMinMax(Vector3 min, Vector3 max) { e = (max - min) * 0.5f; c = min + e; }
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
		public bool Contains(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}
		public bool Intersects(Bounds b)
		{
			Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
			return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
		}
		public static bool operator ==(Bounds a, Bounds b) => a.c == b.c && a.e == b.e;
		public static bool operator !=(Bounds a, Bounds b) => !(a == b);
		public bool Equals(Bounds o) => c.Equals(o.c) && e.Equals(o.e);
		public override bool Equals(object o) => o is Bounds b && Equals(b);
		public override int GetHashCode() => HashCode.Combine(c, e);
		public override string ToString() => $"Center: {c}, Extents: {e}";
	}

	public struct Rect : IEquatable<Rect>
	{
		float xx, yy, w, h;
		public Rect(float x, float y, float width, float height) { xx = x; yy = y; w = width; h = height; }
		public float x { get => xx; set => xx = value; }
		public float y { get => yy; set => yy = value; }
		public float width { get => w; set => w = value; }
		public float height { get => h; set => h = value; }
		public float xMin { get => xx; set { w += xx - value; xx = value; } }
		public float yMin { get => yy; set { h += yy - value; yy = value; } }
		public float xMax { get => xx + w; set => w = value - xx; }
		public float yMax { get => yy + h; set => h = value - yy; }
		public Vector2 position { get => new Vector2(xx, yy); set { xx = value.x; yy = value.y; } }
		public Vector2 size { get => new Vector2(w, h); set { w = value.x; h = value.y; } }
		public Vector2 center => new Vector2(xx + w * 0.5f, yy + h * 0.5f);
		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		/// <summary>
		/// Goes through Equals, which treats two NaN fields as equal, so rectangles holding NaN in
		/// the same field compare equal here; Unity's operator compares each field with float ==,
		/// under which NaN never equals itself.
		/// </summary>
		public static bool operator ==(Rect a, Rect b) => a.Equals(b);
		public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
		public bool Equals(Rect o) => xx.Equals(o.xx) && yy.Equals(o.yy) && w.Equals(o.w) && h.Equals(o.h);
		public override bool Equals(object o) => o is Rect r && Equals(r);
		public override int GetHashCode() => HashCode.Combine(xx, yy, w, h);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", xx, yy, w, h);
	}
}
