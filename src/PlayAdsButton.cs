using UnityEngine;

// The lock mark on a locked item: pressed, it offers to unlock the item for 20 hearts or an ad.
public class PlayAdsButton : MonoBehaviour
{
	[HideInInspector] public GameObject curObj;

	public void OnRelease()
	{
		GuiJojulja gui = Singleton<GuiJojulja>.Instance;
		gui.curSelectedItem = curObj;
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.ToolBackButton, 1f);
		if (LocalDataController.Instance.GetHeartNum() >= 20)
			gui.getNewItem.SetActive(true);
		else
			gui.need20heart.SetActive(true);
	}
}
