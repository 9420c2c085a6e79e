// A stand-in for the Unity engine: the legacy Animation component; clips only have a name and a length, and time runs in game time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float length => clip != null ? clip.length : 0f;
	}

	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>(), queue = new List<AnimationState>();
		AnimationState cur;
		public AnimationClip clip { get; set; }
		public bool isPlaying => cur != null;
		public bool IsPlaying(string name) => cur != null && cur.name == name;
		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s != null) s.clip = clip; else states.Add(new AnimationState { name = newName, clip = clip });
		}
		public AnimationClip GetClip(string name) => this[name]?.clip;

		public bool Play()
		{
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			queue.Clear();
			if (cur != null) cur.time = 0f;
			cur = s; s.time = 0f;
			return true;
		}
		/// <summary>
		/// The switch happens at once with no blend, whereas Unity's CrossFade fades the clip in
		/// over fadeLength, 0.3 seconds by default.
		/// </summary>
		public void CrossFade(string animation) => Play(animation);
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			AnimationState s = this[animation];
			if (s == null) { Play(animation); return null; }
			if (queue == QueueMode.PlayNow || cur == null) Play(animation);
			else this.queue.Add(s);
			return s;
		}
		public void Stop()
		{
			queue.Clear();
			foreach (AnimationState s in states) s.time = 0f;
			cur = null;
		}
		public void Stop(string name)
		{
			queue.RemoveAll(s => s.name == name);
			if (cur != null && cur.name == name) { cur.time = 0f; cur = null; }
		}

		internal override void EngineUpdate()
		{
			if (cur == null) return;
			cur.time += Time.deltaTime;
			// Every clip here ends after one pass, whereas Unity repeats a clip whose wrap mode
			// loops.
			while (cur != null && cur.time >= cur.length)
			{
				float over = cur.time - cur.length;
				cur.time = 0f;
				cur = null;
				if (queue.Count > 0) { cur = queue[0]; queue.RemoveAt(0); cur.time = over; }
			}
		}
	}
}
