// A stand-in for the Unity engine: audio sources keep their playing state in game time; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		float left;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play()
		{
			isPlaying = clip != null;
			if (isPlaying) left = clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f);
		}
		public void Stop() => isPlaying = false;
		internal override void EngineUpdate()
		{
			if (isPlaying && !loop && (left -= Time.deltaTime) <= 0f) isPlaying = false;
		}
	}
}
