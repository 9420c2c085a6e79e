// Stand-in for Unity's GameObject: a named holder of components with a Transform, active state, layer and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true, prefab;
		readonly Transform tr;

		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform { go = this };
			comps.Add(tr);
			Host.objects.Add(this);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !prefab && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) { if (was) Deactivate(); else Activate(); }
		}

		// Awake (first time) and OnEnable for every behaviour of this now active subtree.
		internal void Activate()
		{
			if (destroyed || !activeInHierarchy) return;
			foreach (var c in comps.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed || mb.gameObject != this || !activeInHierarchy) continue;
				if (!mb.awoken) { mb.awoken = true; mb.Send("Awake"); }
				if (mb.en && !mb.destroyed && activeInHierarchy) mb.Send("OnEnable");
			}
			foreach (var ch in tr.children.ToArray()) ch.gameObject.Activate();
		}

		// Deactivation stops the coroutines of the subtree's behaviours.
		internal void Deactivate()
		{
			// No OnDisable is sent to the subtree's behaviours in this stub, unlike Unity, which
			// calls OnDisable on each enabled behaviour that goes inactive.
			foreach (var c in comps) if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			foreach (var ch in tr.children) if (ch.gameObject.active) ch.gameObject.Deactivate();
		}

		public T GetComponent<T>() { foreach (var c in comps) if (!c.destroyed && c is T t) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (!c.destroyed && c is T t) l.Add(t); return l.ToArray(); }
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			var own = GetComponent<T>();
			if (own != null) return own;
			foreach (var ch in tr.children) { var r = ch.gameObject.GetComponentInChildren<T>(); if (r != null) return r; }
			return default;
		}
		public T[] GetComponentsInChildren<T>() { var l = new List<T>(); Collect(l); return l.ToArray(); }
		void Collect<T>(List<T> l)
		{
			if (!activeInHierarchy) return;
			l.AddRange(GetComponents<T>());
			foreach (var ch in tr.children) ch.gameObject.Collect(l);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour mb && activeInHierarchy)
			{
				mb.awoken = true;
				mb.Send("Awake");
				if (mb.en && !mb.destroyed && activeInHierarchy) mb.Send("OnEnable");
			}
			return c;
		}
	}
}
