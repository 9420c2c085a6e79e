// A stand-in for the Unity engine: camera projection (perspective or orthographic) through the viewport rect; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float fixedAspect;
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public float aspect
		{
			get { if (fixedAspect > 0f) return fixedAspect; Rect p = Pixels(); return p.height > 0f ? p.width / p.height : 1f; }
			set => fixedAspect = value;
		}

		public static Camera main => Live().FirstOrDefault(c => c.tag == "MainCamera");
		public static Camera[] allCameras => Live().ToArray();
		static IEnumerable<Camera> Live() =>
			Host.AllGameObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.transform.GetComponents<Camera>()).Where(c => c.enabled);

		Rect Pixels()
		{
			Rect r = rect;
			float x0 = Mathf.Clamp01(r.x), x1 = Mathf.Clamp01(r.x + r.width), y0 = Mathf.Clamp01(r.y), y1 = Mathf.Clamp01(r.y + r.height);
			return new Rect(x0 * Screen.width, y0 * Screen.height, (x1 - x0) * Screen.width, (y1 - y0) * Screen.height);
		}
		Matrix4x4 ToWorld => Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
		float HalfHeight(float depth) => orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		Vector3 ViewportToLocal(Vector3 v) { float h = HalfHeight(v.z); return new Vector3((2f * v.x - 1f) * h * aspect, (2f * v.y - 1f) * h, v.z); }

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = Pixels();
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) => ToWorld.MultiplyPoint(ViewportToLocal(ScreenToViewportPoint(position)));
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position); v.z = nearClipPlane;
			Vector3 o = ToWorld.MultiplyPoint(ViewportToLocal(v));
			return new Ray(o, orthographic ? transform.rotation * Vector3.forward : o - transform.position);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = ToWorld.inverse.MultiplyPoint(position);
			float h = HalfHeight(l.z);
			Rect p = Pixels();
			return new Vector3(p.x + (l.x / (h * aspect) + 1f) * 0.5f * p.width, p.y + (l.y / h + 1f) * 0.5f * p.height, l.z);
		}
	}
}
