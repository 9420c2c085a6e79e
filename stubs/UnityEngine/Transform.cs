// Stand-in for Unity's Transform: local pose, parent/children hierarchy and world-space conversions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		Transform par;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return par == null ? lp : par.localToWorldMatrix.MultiplyPoint(lp); }
			set { lp = par == null ? value : par.worldToLocalMatrix.MultiplyPoint(value); }
		}
		public Quaternion rotation
		{
			get { return par == null ? lr : par.rotation * lr; }
			set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies the scales axis by axis and ignores every rotation, whereas Unity derives
		/// lossyScale from the world matrix, so the two give different results once a rotated
		/// parent has non-uniform scale.
		/// </summary>
		public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value, Vector3.up); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right => rotation * Vector3.right;

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(lp, lr, ls);
				return par == null ? m : par.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint(position); }
		public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint(position); }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		public Transform parent { get { return par; } set { SetParent(value); } }
		public Transform root => par == null ? this : par.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public int GetSiblingIndex()
		{
			if (par != null) return par.children.IndexOf(this);
			int i = 0;
			foreach (var g in Host.AllGameObjects()) if (g.transform.par == null) { if (g == go) return i; i++; }
			return 0;
		}

		// Re-parents keeping the world pose; (de)activation follows the change of activeInHierarchy.
		public void SetParent(Transform parent)
		{
			if (parent == par) return;
			for (var p = parent; p != null; p = p.par) if (p == this) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			Attach(parent);
			position = wp;
			rotation = wr;
			var ps = parent == null ? Vector3.one : parent.lossyScale;
			ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			bool now = go.activeInHierarchy;
			if (was != now) { if (now) go.Activate(); else go.Deactivate(); }
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		internal void Attach(Transform parent)
		{
			if (par != null) par.children.Remove(this);
			par = parent;
			if (par != null) par.children.Add(this);
		}
	}
}
