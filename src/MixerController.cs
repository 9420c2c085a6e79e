// The mixer tool: its bowl, and an alert mark shown once something has fallen into the bowl.
using UnityEngine;

public class MixerController : Singleton<MixerController>
{
	public MixerBowlController mxBowl;
	public GameObject alertMark;

	[HideInInspector]
	public bool alertOn;

	void Update()
	{
		alertMark.SetActive(alertOn);
	}
}
