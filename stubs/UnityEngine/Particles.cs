// A stand-in for the Unity engine: a particle system that keeps emitted particles as data and moves them by their velocity.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float remainingLifetime { get; set; }
			public float startLifetime { get; set; }
			public Color32 startColor { get; set; }
		}

		const float Lifetime = 5f;
		Particle[] parts = new Particle[0];
		public bool isPlaying { get; private set; }
		public Color startColor { get; set; } = Color.white;
		public int particleCount => parts.Length;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Clear() => parts = new Particle[0];
		public void Emit(int count)
		{
			// Every emitted particle starts at the transform with zero velocity and a fixed 5 s
			// lifetime; Unity takes start position, speed and lifetime from the system's modules.
			var p = new Particle { position = transform.position, remainingLifetime = Lifetime, startLifetime = Lifetime, startColor = startColor };
			Particle[] a = new Particle[parts.Length + Math.Max(count, 0)];
			parts.CopyTo(a, 0);
			for (int i = parts.Length; i < a.Length; i++) a[i] = p;
			parts = a;
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, parts.Length);
			Array.Copy(parts, particles, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			parts = new Particle[Math.Min(size, particles.Length)];
			Array.Copy(particles, parts, parts.Length);
		}

		internal override void EngineUpdate()
		{
			if (parts.Length == 0) return;
			float dt = Time.deltaTime;
			parts = Array.FindAll(parts, q => q.remainingLifetime > dt);
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i].remainingLifetime -= dt;
				parts[i].position += parts[i].velocity * dt;
			}
		}
	}

	public struct ParticleCollisionEvent { }
}
