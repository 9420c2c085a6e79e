// A playing sound: the AudioSource SoriJojulja plays it on.
using UnityEngine;

[System.Serializable]
public class SoriJeryo
{
	public AudioSource Source;

	public SoriJeryo(AudioSource source)
	{
		Source = source;
	}
}
