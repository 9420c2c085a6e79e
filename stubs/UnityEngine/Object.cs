// Stand-in for Unity's UnityEngine.Object: Unity null, names, ids, Instantiate (hierarchy copy as a prefab copy) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string objName = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c && c.go != null ? c.go.name : objName; }
			set { if (this is Component c && c.go != null) c.go.name = value; else objName = value; }
		}
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object x, Object y) { bool a = IsNull(x), b = IsNull(y); return a || b ? a && b : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { if (!IsNull(obj) && !Host.pendingDestroy.Contains(obj)) Host.pendingDestroy.Add(obj); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (var g in Host.AllGameObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) return g;
				foreach (var c in g.comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			var t = SourceOf(original).transform;
			return Clone(original, null, true, t.position, t.rotation);
		}
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			var t = SourceOf(original).transform;
			return Clone(original, parent, false, t.localPosition, t.localRotation);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return Clone(original, parent, true, position, rotation); }

		static GameObject SourceOf(Object o)
		{
			if (o is GameObject g) return g;
			if (o is Component c) return c.gameObject;
			// Unity also clones other engine objects such as materials and ScriptableObjects.
			throw new ArgumentException("The stand-in can only instantiate GameObjects and Components");
		}

		static T Clone<T>(T original, Transform parent, bool world, Vector3 position, Quaternion rotation) where T : Object
		{
			var src = SourceOf(original);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<Component>();
			var root = CopyTree(src, map, pairs);
			for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
			root.name = src.name + "(Clone)";
			var rt = root.transform;
			rt.localScale = src.transform.localScale;
			if (parent != null) rt.Attach(parent);
			if (world) { rt.position = position; rt.rotation = rotation; }
			else { rt.localPosition = position; rt.localRotation = rotation; }
			if (root.activeInHierarchy) root.Activate();
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject g, Dictionary<object, object> map, List<Component> pairs)
		{
			var n = new GameObject(g.name) { layer = g.layer, tag = g.tag };
			n.active = g.active;
			map[g] = n;
			map[g.transform] = n.transform;
			foreach (var c in g.comps)
			{
				if (c is Transform || c.destroyed) continue;
				var k = (Component)Activator.CreateInstance(c.GetType(), true);
				k.go = n;
				n.comps.Add(k);
				map[c] = k;
				pairs.Add(c); pairs.Add(k);
			}
			foreach (var ch in g.transform.children)
			{
				if (ch.destroyed) continue;
				var cn = CopyTree(ch.gameObject, map, pairs).transform;
				cn.Attach(n.transform);
				cn.localPosition = ch.localPosition; cn.localRotation = ch.localRotation; cn.localScale = ch.localScale;
			}
			return n;
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static void CopyFields(Component a, Component b, Dictionary<object, object> map)
		{
			if (a is Behaviour ba) ((Behaviour)b).en = ba.en;
			bool mono = a is MonoBehaviour;
			for (var t = a.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
					if (!mono || Serialized(f)) f.SetValue(b, Copy(f.GetValue(a), map));
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, false);
		}

		static bool Serializable(Type t, bool elem)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (!elem && t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), true);
			if (!elem && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], true);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType || t.IsArray || t.IsPointer) return false;
			return t.Assembly == typeof(Object).Assembly || UserSerializable(t);
		}

		static bool UserSerializable(Type t) { return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly; }

		static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();
		static bool Plain(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (!t.IsValueType) return false;
			if (plain.TryGetValue(t, out var p)) return p;
			plain[t] = p = true;
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) if (!Plain(f.FieldType)) { p = false; break; }
			return plain[t] = p;
		}

		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// Copies a field value into the clone: references into the copied hierarchy are re-pointed, containers and
		// serializable/engine data objects are copied, anything else (assets, delegates, system objects) is shared.
		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			var t = v.GetType();
			if (Plain(t)) return v;
			if (v is Object || map.ContainsKey(v)) return map.TryGetValue(v, out var m) ? m : v;
			if (v is Array a)
			{
				var na = (Array)a.Clone();
				map[v] = na;
				if (!Plain(t.GetElementType())) for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && (v is IList || v is IDictionary))
			{
				var n = Activator.CreateInstance(t);
				map[v] = n;
				if (v is IList l) foreach (var x in l) ((IList)n).Add(Copy(x, map));
				else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)n).Add(Copy(e.Key, map), Copy(e.Value, map));
				return n;
			}
			if (v is Delegate || !(t.IsValueType || t.Assembly == typeof(Object).Assembly || UserSerializable(t))) return v;
			var c = memberwise.Invoke(v, null);
			// Through map, a plain object reached twice stays one shared object in the clone;
			// Unity's serializer copies each reference to a custom serializable class on its own
			// unless the field is marked SerializeReference.
			if (!t.IsValueType) map[v] = c;
			for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (var f in bt.GetFields(Fields)) if (!Plain(f.FieldType)) f.SetValue(c, Copy(f.GetValue(v), map));
			return c;
		}
	}
}
