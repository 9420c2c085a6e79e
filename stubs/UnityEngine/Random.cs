// A stand-in for the Unity engine: Random over a re-seedable System.Random.
namespace UnityEngine
{
	public sealed class Random
	{
		static int s = System.Environment.TickCount;
		static System.Random rng = new System.Random(s);
		/// <summary>
		/// Setting seed gives the System.Random sequence for that number, not the sequence Unity
		/// yields for the same seed.
		/// </summary>
		public static int seed { get => s; set { s = value; rng = new System.Random(value); } }
		public static float value => (float)(rng.Next(16777217) / 16777216.0);
		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max) => max > min ? min + rng.Next(max - min) : min;
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
		public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f); return v.normalized; } }
		public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
	}
}
