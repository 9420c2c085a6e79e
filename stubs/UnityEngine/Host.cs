// Stand-in for the Unity engine's player loop: the host entry used by tests and the example to run frames
// and feed input, plus Time and Screen.
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;

namespace UnityEngine
{
	public static class Host
	{
		public static float FrameStep = 1f / 60f;
		public static Vector3 Acceleration;
		public static ShowResult AdResult = ShowResult.Skipped;
		public static List<string> OpenedUrls = new List<string>();
		public static List<string> LoadedLevels = new List<string>();
		public static bool QuitCalled;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<(string, bool)> pendingLoads = new List<(string, bool)>();
		internal static Touch[] touches = new Touch[0];
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
		internal static bool inFrame;
		static float fixedAccum;

		public static void Reset()
		{
			DestroyAll();
			pendingDestroy.Clear(); coroutines.Clear(); scenes.Clear(); pendingLoads.Clear();
			Time.time = 0f; Time.frameCount = 0; Time.fixedDeltaTime = 0.02f; fixedAccum = 0f;
			FrameStep = 1f / 60f; Time.deltaTime = FrameStep;
			SetScreen(1280, 720);
			touches = new Touch[0]; keysDown.Clear(); keysNext.Clear(); Acceleration = Vector3.zero;
			AdResult = ShowResult.Skipped; OpenedUrls.Clear(); LoadedLevels.Clear(); QuitCalled = false;
			Application.targetFrameRate = -1;
			PlayerPrefs.Clear();
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void RunSeconds(float s) { RunFrames((int)Math.Ceiling(s / FrameStep - 1e-3)); }
		public static void SetScreen(int w, int h) { Screen.width = w; Screen.height = h; }
		public static void SetTouches(params Touch[] t) { touches = t ?? new Touch[0]; }
		public static Touch Touch(int fingerId, Vector2 pos, TouchPhase phase) { return new Touch { fingerId = fingerId, position = pos, phase = phase }; }
		public static void PressKey(KeyCode k) { keysNext.Add(k); }
		// Takes a GameObject and its children out of the scene: it gets no calls and is found by no search, and serves as a prefab.
		public static void MakePrefab(GameObject go) { go.prefab = true; var all = new List<GameObject>(); Subtree(go, all); objects.RemoveAll(all.Contains); }
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (var g in objects.ToArray()) if (!g.destroyed) yield return g;
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (var g in AllGameObjects())
				if (g.activeInHierarchy)
					foreach (var c in g.comps.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed && mb.en && mb.go == g && g.activeInHierarchy) yield return mb;
		}

		static void Frame()
		{
			inFrame = true;
			(keysDown, keysNext) = (keysNext, keysDown);
			keysNext.Clear();
			Time.frameCount++;
			Time.time += FrameStep;
			Time.deltaTime = FrameStep;
			var starting = new List<MonoBehaviour>();
			foreach (var mb in Live()) if (!mb.started) starting.Add(mb);
			foreach (var mb in starting) if (!mb.destroyed && mb.en && mb.go.activeInHierarchy) { mb.started = true; mb.Send("Start"); }
			fixedAccum += FrameStep;
			Time.deltaTime = Time.fixedDeltaTime;
			while (fixedAccum >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccum -= Time.fixedDeltaTime;
				EngineHooks(true);
				foreach (var mb in Live()) if (mb.started) mb.Send("FixedUpdate");
			}
			Time.deltaTime = FrameStep;
			foreach (var mb in Live()) if (mb.started) mb.Send("Update");
			EngineHooks(false);
			Coroutines(false);
			foreach (var mb in Live()) if (mb.started) mb.Send("LateUpdate");
			foreach (var mb in Live()) if (mb.started) mb.Send("OnGUI");
			Coroutines(true);
			while (pendingDestroy.Count > 0)
			{
				var o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
			coroutines.RemoveAll(c => c.done);
			keysDown.Clear();
			inFrame = false;
			var loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (var (name, additive) in loads) Load(name, additive);
		}

		static void EngineHooks(bool fixedStep)
		{
			foreach (var g in AllGameObjects())
				foreach (var c in g.comps.ToArray())
				{
					if (c.destroyed || !g.activeInHierarchy || c is Behaviour b && !b.en) continue;
					try { if (fixedStep) c.EngineFixedUpdate(); else c.EngineUpdate(); }
					catch (Exception e) { Debug.Exception(e); }
				}
		}

		static void Coroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.Finish(); continue; }
				bool go = endOfFrame ? c.wait == Coroutine.Wait.EndOfFrame
					: c.frame < Time.frameCount && (c.wait == Coroutine.Wait.NextFrame || c.wait == Coroutine.Wait.Time && Time.time >= c.until);
				if (go) c.Resume();
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				var all = new List<GameObject>();
				Subtree(g, all);
				foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) mb.Send("OnDestroy");
				foreach (var x in all)
				{
					foreach (var c in x.comps) { if (c is MonoBehaviour mb) mb.StopAllCoroutines(); c.destroyed = true; }
					x.destroyed = true;
				}
				g.transform.Attach(null);
			}
			else if (o is Component c)
			{
				if (c is Transform) return;
				if (c is MonoBehaviour mb && mb.awoken) mb.Send("OnDestroy");
				if (c is MonoBehaviour m2) m2.StopAllCoroutines();
				c.destroyed = true;
				c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}
		static void Subtree(GameObject g, List<GameObject> all) { all.Add(g); foreach (var ch in g.transform.children) Subtree(ch.gameObject, all); }

		internal static void DestroyAll()
		{
			foreach (var g in AllGameObjects()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear();
		}

		internal static void Load(string name, bool additive)
		{
			if (inFrame) { pendingLoads.Add((name, additive)); return; }
			if (!scenes.TryGetValue(name, out var build)) { Debug.Log("Level '" + name + "' couldn't be loaded: no scene builder is registered under that name"); return; }
			if (!additive) { DestroyAll(); coroutines.Clear(); pendingDestroy.Clear(); }
			LoadedLevels.Add(name);
			try { build(); } catch (Exception e) { Debug.Exception(e); }
		}
	}

	public class Time
	{
		/// <summary>
		/// Time moves only by Host.FrameStep for each Host frame in this stub, unlike Unity, where
		/// it follows elapsed real time.
		/// </summary>
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 60f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
	}

	public class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
	}
}
