using UnityEngine;
using System.Collections;

/*
 * 
 * Class to contain effect information and functionality
 * This includes an instantiated effect's trans and if it hass been started or not
 * 
 * */

public class ParticleEffect : MonoBehaviour
{

	// Particle systems on this object (parts) and on its first child (subParts)
	ParticleSystem[] parts;
	ParticleSystem[] subParts;

	// instance specific info
	[HideInInspector]
	public Transform trans;
	[HideInInspector]
	public bool started = false;



	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start ()
	{
		if (started)
		{
			return;
		}
		
		parts = this.GetComponents<ParticleSystem> ();
		trans = transform;
		started = true;
		
		if (trans.childCount <= 0)
		{
			return;
		}
		
		subParts = trans.GetChild (0).GetComponents<ParticleSystem> ();
	}



	/// <summary>
	/// Stop this instance.
	/// </summary>
	public void Stop ()
	{
		if (!started)
		{
			return;
		}

		foreach (ParticleSystem part in this.parts)
		{
			part.Stop ();
			part.Clear ();
		}
	}



	// Overloaded methods
	internal void Fire (Vector3 pos, int burstParticles)
	{
		trans.position = pos;
		foreach (ParticleSystem part in this.parts)
		{
			part.Emit(burstParticles);
		}
	}
	
	internal void Fire (Vector3 pos, Color color, int burstParticles)
	{
		trans.position = pos;
		foreach (ParticleSystem part in this.parts)
		{
			part.startColor = color;
			part.Emit(burstParticles);
		}
	}
	
	internal void Fire (Vector3 pos, Quaternion rot, Color color, int burstParticles)
	{
		trans.position = pos;
		trans.rotation = rot;
		foreach (ParticleSystem part in this.parts)
		{
			part.startColor = color;
			part.Emit(burstParticles);
		}
	}






	/// <summary>
	/// Fire the specified pos.
	/// </summary>
	/// <returns>The fire.</returns>
	/// <param name="pos">Position.</param>
	public IEnumerator Fire (Vector3 pos)
	{
		trans.position = pos;
		// See description in Fire (Vector3 pos, Quaternion rot)
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		
		foreach (ParticleSystem part in this.parts)
		{
			if (!part.isPlaying)
				part.Play ();
		}
		
		yield return null;
	}



	/// <summary>
	/// Fire the specified pos, normal and burstParticles.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="normal">Normal.</param>
	/// <param name="burstParticles">Burst particles.</param>
	public IEnumerator Fire (Vector3 pos, Vector3 normal, float burstsParticles)
	{
		trans.position = pos;
		// See description in Fire (Vector3 pos, Quaternion rot)
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		trans.up = normal;

		foreach (ParticleSystem part in this.parts)
		{
			part.Emit ((int)burstsParticles);
		}

		yield return null;
	}



	// Version of Fire method where we specify a rotation for the particles
	/// <summary>
	/// Fire the specified pos, burstsParticles and rotation.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="burstsParticles">Bursts particles.</param>
	/// <param name="rotation">Rotation.</param>
	public IEnumerator Fire (Vector3 pos, Quaternion rotation, float burstsParticles)
	{
		trans.position = pos;
		// See description in Fire (Vector3 pos, Quaternion rot)
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		trans.rotation = rotation;
		

		foreach (ParticleSystem part in parts)
		{
			part.Emit ((int)burstsParticles);
		}
		
		yield return null;
	}



	// Other possibilities
	/// <summary>
	/// Fire the specified pos and rot.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="rot">Rot.</param>
	public IEnumerator Fire (Vector3 pos, Quaternion rot)
	{
		trans.position = pos;
		trans.rotation = rot;

		// We wait for the end of the frame before firing particles
		// This covers an edge case where the particles might be instantiated whilst the camera is moving
		// If this happens, the particles appear visibly to fly towards their starting position, which causes an ugly effect
		// Waiting until the end of the frame remedies, preventing the particles from moving until they actually start appearing
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		
		foreach (ParticleSystem part in parts)
		{
			part.Play ();
		}
		
		yield return null;
	}



	// Yet another possibility 
	// Version where we don't specify a rotation
	/// <summary>
	/// Fire the specified pos and startColor.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="startColor">Start color.</param>
	public IEnumerator Fire (Vector3 pos, Color startColor)
	{
		trans.position = pos;
		// See description in Fire (Vector3 pos, Quaternion rot)
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		
		foreach (ParticleSystem part in parts)
		{
			part.startColor = startColor;
			part.Play ();
		}
		
		yield return null;
	}



	/// <summary>
	/// Fire the specified pos, rot and color.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="rot">Rot.</param>
	/// <param name="color">Color.</param>
	public IEnumerator Fire (Vector3 pos, Quaternion rot, Color color)
	{
		trans.position = pos;
		trans.rotation = rot;
		// See description in Fire (Vector3 pos, Quaternion rot)
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		
		foreach (ParticleSystem part in parts)
		{
			part.startColor = color;
			part.Play ();
		}
		
		yield return null;
	}


	/// <summary>
	/// Fire the specified pos, startColor, burstsParticles and rot.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="startColor">Start color.</param>
	/// <param name="burstsParticles">Bursts particles.</param>
	/// <param name="rot">Rot.</param>
	public IEnumerator Fire (Vector3 pos, Color startColor, int burstsParticles, Quaternion rot)
	{
		trans.position = pos;
		trans.rotation = rot;
		// See description in Fire (Vector3 pos, Quaternion rot)
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		
		foreach (ParticleSystem part in parts)
		{
			part.startColor = startColor;
			part.Emit (burstsParticles);
		}
		
		yield return null;
	}




	/// <summary>
	/// Fire the specified pos, startColor and rot.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="startColor">Start color.</param>
	/// <param name="rot">Rot.</param>
	public virtual IEnumerator Fire (Vector3 pos, Color startColor, Quaternion rot)
	{

		trans.position = pos;
		trans.rotation = rot;

		// See description in Fire (Vector3 pos, Quaternion rot)
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		if (subParts != null)
		{
			foreach (ParticleSystem subPart in subParts)
			{
				subPart.startColor = startColor;
			}
		}
		
		foreach (ParticleSystem part in parts)
		{
			part.startColor = startColor;
			part.Play ();
		}
		
		yield return null;
	}
}
