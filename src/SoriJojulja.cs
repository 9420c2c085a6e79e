/*
 * Plays sounds through AudioSources added to its own GameObject. An effect takes the first
 * source that is not playing; a loop keeps its source until ReturnLoopSource. PlayLoop is called
 * every frame by its holder to set volume and pitch, and starts the loop again if it was stopped.
 * A pitch below 0 means the sound's own pitch.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoriJojulja : Singleton<SoriJojulja>
{
	private List<AudioSource> effectSources = new List<AudioSource>();

	private List<AudioSource> loopSources = new List<AudioSource>();

	private List<AudioSource> freeLoopSources = new List<AudioSource>();

	public SoriJeryo PlayEffect(SoriHyogwa effect, float volume = 1f, float pitch = -1f)
	{
		AudioSource source = effectSources.Find(s => !s.isPlaying);
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			effectSources.Add(source);
		}
		source.clip = effect.Clip;
		source.loop = false;
		source.volume = effect.Volume * volume;
		source.pitch = pitch < 0f ? effect.Pitch : pitch;
		source.Play();
		return new SoriJeryo(source);
	}

	public SoriJeryo PlayLoop(SoriBanbok loop, SoriJeryo current, float volume, float pitch = -1f)
	{
		if (current == null)
		{
			AudioSource source;
			if (freeLoopSources.Count > 0)
			{
				source = freeLoopSources[freeLoopSources.Count - 1];
				freeLoopSources.RemoveAt(freeLoopSources.Count - 1);
			}
			else
			{
				source = gameObject.AddComponent<AudioSource>();
			}
			loopSources.Add(source);
			source.clip = loop.Clip;
			source.loop = true;
			current = new SoriJeryo(source);
		}
		current.Source.volume = loop.Volume * volume;
		current.Source.pitch = pitch < 0f ? loop.Pitch : pitch;
		if (!current.Source.isPlaying)
			current.Source.Play();
		return current;
	}

	public void ReturnLoopSource(SoriJeryo source)
	{
		source.Source.Stop();
		loopSources.Remove(source.Source);
		freeLoopSources.Add(source.Source);
	}

	public void StopAllEffects()
	{
		foreach (AudioSource source in effectSources)
			source.Stop();
		foreach (AudioSource source in loopSources)
			source.Stop();
	}
}
