/*
 * In each LateUpdate, adds a Perlin-noise push along X and Z to the velocity of every live
 * particle, so the particles drift sideways over time.
 */
using UnityEngine;

public class ParticleNoiseVelocity : MonoBehaviour 
{
  ParticleSystem particle;

	float random;

	public float offsetSpeed;
	public float noiseMultScale;
	public float noiseMapScale;

	void Start () 
	{
		particle = GetComponent<ParticleSystem> ();
	}
	
	void LateUpdate () 
	{
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particle.particleCount + 1];
		int maxParticles = particle.GetParticles (particles);

		for (int index = 0; index < maxParticles; index++) 
		{
			// Seeding with the index gives each particle slot the same random value every frame,
			// so that slot follows a steady noise path.
			Random.seed = index;
			random = Random.Range (-1f, 1f);
			float xNoise = MathHelperDonut.Remap01 (Mathf.PerlinNoise (Time.time * offsetSpeed / noiseMapScale, random / noiseMapScale), -1f, 1f);
			float zNoise = MathHelperDonut.Remap01 (Mathf.PerlinNoise (random / noiseMapScale, Time.time * offsetSpeed / noiseMapScale), -1f, 1f);

			Vector3 magickaForce = new Vector3 (xNoise * noiseMultScale, 0f, zNoise * noiseMultScale);
			particles [index].velocity += magickaForce ;
		}
		
		particle.SetParticles (particles, maxParticles);
	}
}
