using System;

// The character's score thresholds: a food scoring at least a band's value gets that reaction.
[Serializable]
public class JuingongEumsikPyungga
{
	public float Love = 0.8f;
	public float Like = 0.6f;
	public float Neutral = 0.4f;
	public float Dislike = 0.2f;
	public float Hate = 0.05f;
}
