// A playing sound: the AudioSource SoriJojulja plays it on.
using UnityEngine;

public class SoriJeryo
{
	public AudioSource Source;

	public SoriJeryo(AudioSource source)
	{
		Source = source;
	}
}
