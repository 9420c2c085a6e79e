/*
 * Fires named particle effects on request, replacing each referenced effect with a running clone
 * the first time it is used. Every FireEffect overload ignores a null effect, calls CheckEffect,
 * then either starts one of the effect's coroutine Fire overloads on this hub or calls a plain
 * Fire overload directly. Because the effect is passed by ref, CheckEffect writes the clone back
 * into the caller's field, so later calls through that field reuse the clone.
 */
using UnityEngine;

public class ParticleHub : Singleton<ParticleHub> 
{
	public ParticleEffect DeepFryerBubbels;
	public ParticleEffect JewsergiCupBubble;
	public ParticleEffect OvenFoodSmoke;
	public ParticleEffect JubangpplateFoodSmoke;
	public ParticleEffect HuraiLiquidBubble;
	public ParticleEffect ChewParticle;
	public ParticleEffect OvenLiquidBubble;
	public ParticleEffect huraiOilbubble;
	public ParticleEffect domaCutparticle;
	public ParticleEffect judyHeart;
	public ParticleEffect pressureSmoke;
	public ParticleEffect nambiSmoke;

	public ParticleEffect unlockItem;

	public void Start()
	{
		// Stops DeepFryerBubbels at startup; nothing happens if it is null or has not been
		// started.
		OnToolDestroyed ();
	}

	void OnToolLoaded ()
	{
	}

	void OnToolDestroyed ()
	{

		StopEffect (ref DeepFryerBubbels);
	}

	public void FireEffect (ref ParticleEffect effect, Vector3 pos) 
	{
		if (effect == null) 
		{ 
			return;	
		}
		CheckEffect (ref effect);
		// The coroutine runs on the hub rather than on the effect, and it waits for two
		// end-of-frame points before playing.
		StartCoroutine (effect.Fire (pos));
	}



	/// <summary>
	/// Fires the effect along the specified normal.
	/// </summary>
	/// <param name="effect">Effect.</param>
	/// <param name="pos">Position.</param>
	/// <param name="normal">Normal.</param>
	public void FireEffect (ref ParticleEffect effect, Vector3 pos, Vector3 normal, float burstParticles)
	{
		if (effect == null)
		{
			return; 
		}
		CheckEffect (ref effect);
		StartCoroutine (effect.Fire (pos, normal, burstParticles));
	}



	/// <summary>
	/// Fires the effect.
	/// </summary>
	/// <param name="effect">Effect.</param>
	/// <param name="pos">Position.</param>
	/// <param name="burstParticles">Burst particles.</param>
	public void FireEffect (ref ParticleEffect effect, Vector3 pos, Quaternion rot, float burstParticles)
	{
		if (effect == null) 
		{ 
			return;	
		}
		CheckEffect (ref effect);
		StartCoroutine (effect.Fire (pos, rot, burstParticles));
	}



	public void FireEffect (ref ParticleEffect effect, Vector3 pos, Quaternion rot, Color color)
	{
		if (effect == null) 
		{ 
			return;	
		}
		CheckEffect (ref effect);
		StartCoroutine (effect.Fire (pos, rot, color));
	}



	public void FireEffect (ref ParticleEffect effect, Vector3 pos, int burstParticles)
	{
		if (effect == null)
		{
			return;
		}
		CheckEffect (ref effect);
		// The int-burst overloads call the plain Fire methods, which move the effect and emit in
		// the same frame with no end-of-frame wait.
		effect.Fire(pos, burstParticles);
	}



	public void FireEffect (ref ParticleEffect effect, Vector3 pos, Color startColor, int burstParticles)
	{
		if (effect == null)
		{
			return;
		}

		CheckEffect (ref effect);

		effect.Fire(pos, startColor, burstParticles);
	}



	public void FireEffect (ref ParticleEffect effect, Vector3 pos, Quaternion rot, Color startColor, int burstParticles)
	{
		if (effect == null)
		{
			return;
		}

		CheckEffect (ref effect);

		effect.Fire(pos, rot, startColor, burstParticles);
	}



	public void FireEffect (ref ParticleEffect effect, Vector3 pos, Color startColor)
	{
		if (effect == null) 
		{ 
			return;	
		}

		CheckEffect (ref effect);
		
		StartCoroutine (effect.Fire (pos, startColor));
	}



	public void FireEffect (ref ParticleEffect effect, Vector3 pos, Quaternion rot)
	{
		if (effect == null) 
		{ 
			return;	
		}
		
		CheckEffect (ref effect);
    				
		StartCoroutine (effect.Fire (pos, rot));
	}



	public void FireEffect (ref ParticleEffect effect, Vector3 pos, Color startColor, Quaternion rot)
	{
		if (effect == null) 
		{ 
			return;	
		}

		CheckEffect( ref effect );
		
		StartCoroutine (effect.Fire (pos, startColor, rot));
	}



	public void FireEffect (ref ParticleEffect effect, Vector3 pos, Color startColor, int burstSize, Quaternion rot)
	{
		if (effect == null) 
		{ 
			return;	
		}
		
		CheckEffect (ref effect);
		
		StartCoroutine (effect.Fire (pos, startColor, burstSize, rot));
	}



	public void StopEffect (ref ParticleEffect effect)
	{
		if (effect == null) 
		{ 
			return;	
		}
		// Stop halts and clears only the effect's own particle systems, not those on its child.
		effect.Stop ();
	}

	// Method to instantiate a new instance of a particle effect
	void CheckEffect (ref ParticleEffect effect)
	{
		// An effect that has already started is reused as is, and only an unstarted one is cloned.
		if (effect == null || effect.started)
		{
			return;
		}

		// The clone replaces the ref argument, so the object passed in is left untouched and the
		// caller now holds the clone.
		effect = Instantiate (effect.gameObject).GetComponent<ParticleEffect> ();
		// Calling Start directly fills parts and trans and sets started before Unity would run it,
		// which the Fire call that follows needs. Start's own guard turns Unity's later call into
		// a no-op.
		effect.Start ();
		effect.trans.parent = transform;
	}
}
