// A looped sound as PicaSoriJungsim holds it: its clip and the volume and pitch it plays at.
using UnityEngine;

[System.Serializable]
public class SoriBanbok
{
	public AudioClip Clip;
	public float Volume = 1f;
	public float Pitch = 1f;
}
