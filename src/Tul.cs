// A mould on the molding tool: the one that is shown becomes the tool's current mould.
using UnityEngine;

public class Tul : MonoBehaviour
{
	void OnEnable()
	{
		if (Singleton<TulController>.Instance != null)
			Singleton<TulController>.Instance.SetCurrentTul(this);
	}
}
