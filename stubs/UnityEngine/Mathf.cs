// A stand-in for the Unity engine: Mathf.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Tan(float f) => (float)Math.Tan(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int v) => Math.Abs(v);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Max(params float[] values)
		{
			if (values.Length == 0) return 0f;
			float m = values[0];
			for (int i = 1; i < values.Length; i++) if (values[i] > m) m = values[i];
			return m;
		}
		public static float Floor(float f) => (float)Math.Floor(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
		public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
		public static float DeltaAngle(float current, float target) { float d = Repeat(target - current, 360f); return d > 180f ? d - 360f : d; }
		public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
		public static bool Approximately(float a, float b) => Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);

		// Gradient noise on an integer lattice, scaled into 0..1.
		public static float PerlinNoise(float x, float y)
		{
			int ix = FloorToInt(x), iy = FloorToInt(y);
			float fx = x - ix, fy = y - iy, u = Fade(fx), v = Fade(fy);
			float n0 = LerpUnclamped(Grad(ix, iy, fx, fy), Grad(ix + 1, iy, fx - 1f, fy), u);
			float n1 = LerpUnclamped(Grad(ix, iy + 1, fx, fy - 1f), Grad(ix + 1, iy + 1, fx - 1f, fy - 1f), u);
			// The result is clamped to 0..1 in this stub, unlike Unity, whose noise can fall
			// slightly below 0 or above 1.
			return Clamp01(0.5f + 0.5f * LerpUnclamped(n0, n1, v));
		}
		static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);
		static float Grad(int ix, int iy, float dx, float dy)
		{
			unchecked
			{
				int h = ix * 374761393 + iy * 668265263;
				h = (h ^ (h >> 13)) * 1274126177;
				h ^= h >> 16;
				switch (h & 7)
				{
					case 0: return dx + dy; case 1: return -dx + dy; case 2: return dx - dy; case 3: return -dx - dy;
					case 4: return dx; case 5: return -dx; case 6: return dy; default: return -dy;
				}
			}
		}
	}
}
