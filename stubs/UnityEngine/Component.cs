// Stand-in for Unity's Component, Behaviour and MonoBehaviour (lifecycle messages by name, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

		internal virtual void EngineUpdate() { }
		internal virtual void EngineFixedUpdate() { }
	}

	public class Behaviour : Component
	{
		internal bool en = true;
		public bool enabled
		{
			get { return en; }
			set
			{
				if (en == value) return;
				en = value;
				// Turning a behaviour off sends no OnDisable in this stub, unlike Unity, which
				// calls OnDisable; turning it back on sends OnEnable, as Unity does.
				if (value && this is MonoBehaviour mb && go != null && go.activeInHierarchy && mb.awoken) mb.Send("OnEnable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (messages.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, Any, null, Type.EmptyTypes, null);
			return messages[(type, name)] = m;
		}

		// Calls a lifecycle message if the behaviour has it; an exception is logged and the frame goes on.
		internal void Send(string message)
		{
			var m = FindMethod(GetType(), message);
			if (m == null) return;
			object r;
			try { r = m.Invoke(this, null); }
			catch (TargetInvocationException e) { Debug.Exception(e.InnerException); return; }
			if (r is IEnumerator e2 && message == "Start") StartCoroutine(e2);
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			var m = FindMethod(GetType(), methodName);
			if (m == null) { Debug.Log("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator e;
			try { e = (IEnumerator)m.Invoke(this, null); }
			catch (TargetInvocationException x) { Debug.Exception(x.InnerException); return null; }
			return Begin(e, methodName);
		}

		Coroutine Begin(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!go.activeInHierarchy) { Debug.Log("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!"); return null; }
			var c = new Coroutine { owner = this, name = name };
			c.stack.Push(routine);
			Host.coroutines.Add(c);
			c.Resume();
			return c;
		}

		public void StopCoroutine(string methodName) { foreach (var c in Host.coroutines.ToArray()) if (c.owner == (object)this && c.name == methodName) c.Finish(); }
		public void StopAllCoroutines() { foreach (var c in Host.coroutines.ToArray()) if (c.owner == (object)this) c.Finish(); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Time, EndOfFrame, Other }
		internal MonoBehaviour owner;
		internal string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Wait wait;
		internal float until;
		internal int frame;
		internal Coroutine waitingOn, parent;

		internal void Finish()
		{
			if (done) return;
			done = true;
			if (parent != null && !parent.done && parent.waitingOn == this) { parent.waitingOn = null; parent.Resume(); }
		}

		// Runs the routine to its next yield; a yielded IEnumerator runs nested, a yielded Coroutine is waited for.
		internal void Resume()
		{
			while (!done)
			{
				if (owner.destroyed) { Finish(); return; }
				var e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Debug.Exception(x); Finish(); return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Finish(); return; }
					continue;
				}
				var y = e.Current;
				frame = Time.frameCount;
				if (y is IEnumerator n) { stack.Push(n); continue; }
				if (y is Coroutine c)
				{
					if (c.done) continue;
					wait = Wait.Other; waitingOn = c; c.parent = this; return;
				}
				if (y is WaitForSeconds w) { wait = Wait.Time; until = Time.time + w.seconds; return; }
				wait = y is WaitForEndOfFrame ? Wait.EndOfFrame : Wait.NextFrame;
				return;
			}
		}
	}
}
