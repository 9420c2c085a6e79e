// The mixer tool: its bowl, and a flag raised once an egg has been cracked into the bowl.
using UnityEngine;

public class MixerController : Singleton<MixerController>
{
	public MixerBowlController mxBowl;

	[HideInInspector]
	public bool alertOn;
}
