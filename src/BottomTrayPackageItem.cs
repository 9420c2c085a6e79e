using UnityEngine;

// A package item on the bottom tray that may be locked: while locked it shows a play button that offers to unlock it.
public class BottomTrayPackageItem : MonoBehaviour
{
	public bool isLocked;
	[HideInInspector] public GameObject playBtn;

	void Start()
	{
		if (!isLocked || LocalDataController.Instance.GetUnlockItem() == 1)
			return;
		playBtn = Instantiate(Singleton<GuiJojulja>.Instance.playButton, transform.parent);
		playBtn.transform.position = transform.position;
		playBtn.GetComponent<PlayAdsButton>().curObj = gameObject;
	}

	public void UnlockItem()
	{
		isLocked = false;
	}
}
