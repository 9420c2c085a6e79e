/*
 * Shows a Unity Ads rewarded video on the rewardedVideo placement and grants a reward when the
 * player watches it to the end. ShowRewardAdGiftBox and ShowRewardAd differ only in which result
 * callback they register: one completes the gift box flow, and the other unlocks the currently
 * selected tray item. When the placement is not ready, neither method shows anything and no
 * callback runs.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsJojulja : Singleton<UnityAdsJojulja>
{
    NangjangEumsikSpawner currentNangJangSpawner;


    public void ShowRewardAdGiftBox()
    {
        Debug.Log("view");

        string myPlacementId = "rewardedVideo";

        if (Advertisement.IsReady(myPlacementId))
        {
            Advertisement.Show(myPlacementId, new ShowOptions { resultCallback = HandleResultGiftBox });
        }
    }

    void HandleResultGiftBox(ShowResult result)
    {
        switch (result)
        {
            // A finished view calls SetExFood, swaps the ads UI for the congratulations UI and
            // deletes the gift box, while skipped or failed views only log a message.
            case ShowResult.Finished:
                Debug.Log("Player Gains +5 gems");

                LocalDataController.Instance.SetExFood();

                Singleton<GuiJojulja>.Instance.HideAdsUI();
                Singleton<GuiJojulja>.Instance.ShowCongratsUI();
                Singleton<GiftBoxController>.Instance.DeleteGiftBox();
                break;
            case ShowResult.Skipped:
                Debug.Log("player did not fully watch ad");
                break;
            case ShowResult.Failed:
                Debug.Log("player filed to launch the ad");
                break;
        }
    }

    public void ShowRewardAd()
    {
        string myPlacementId = "rewardedVideo";

        if (Advertisement.IsReady(myPlacementId))
        {
            Advertisement.Show(myPlacementId, new ShowOptions { resultCallback = HandleResult });
        }
    }

    void HandleResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:

                // The item is read when the callback fires, so curSelectedItem must still point at
                // the item the ad was started for.
                GameObject item = Singleton<GuiJojulja>.Instance.curSelectedItem;

                // This check stands apart from the chain below, so an item carrying BottomTrayItem
                // and one of the later components is unlocked through both.
                if (item.GetComponent<BottomTrayItem>() != null)
                {
                    item.GetComponent<BottomTrayItem>().UnlockItem();
                    Destroy(item.GetComponent<BottomTrayItem>().playBtn);
                }
                // The remaining checks form an else-if chain, so only the first matching component
                // is unlocked and has its playBtn destroyed.
                if (item.GetComponent<BottomTrayPackageItem>() != null)
                {
                    item.GetComponent<BottomTrayPackageItem>().UnlockItem();
                    Destroy(item.GetComponent<BottomTrayPackageItem>().playBtn);
                }
                else if (item.GetComponent<BottomTraySauceItem>() != null)
                {

                    item.GetComponent<BottomTraySauceItem>().UnlockItem();
                    Destroy(item.GetComponent<BottomTraySauceItem>().playBtn);
                }
                else if (item.GetComponent<BottomTrayTopingItem>() != null)
                {
                    item.GetComponent<BottomTrayTopingItem>().UnlockItem();
                    Destroy(item.GetComponent<BottomTrayTopingItem>().playBtn);
                }
                else if (item.GetComponent<BottomTrayParticleItem>() != null)
                {
                    item.GetComponent<BottomTrayParticleItem>().UnlockItem();
                    Destroy(item.GetComponent<BottomTrayParticleItem>().playBtn);
                }
                else if (item.GetComponent<BottomTrayPippingItem>() != null)
                {
                    item.GetComponent<BottomTrayPippingItem>().UnlockItem();
                    Destroy(item.GetComponent<BottomTrayPippingItem>().playBtn);
                }
                else if (item.GetComponent<BottomTrayBoxItem>() != null)
                {
                    item.GetComponent<BottomTrayBoxItem>().UnlockItem();
                    Destroy(item.GetComponent<BottomTrayBoxItem>().playBtn);
                }
                else if (item.GetComponent<BottomTrayRibbonItem>() != null)
                {
                    item.GetComponent<BottomTrayRibbonItem>().UnlockItem();
                    Destroy(item.GetComponent<BottomTrayRibbonItem>().playBtn);
                }
                else if (item.GetComponent<NangjangEumsikSpawner>() != null)
                {
                    item.GetComponent<NangjangEumsikSpawner>().UnlockItem();
                    Destroy(item.GetComponent<NangjangEumsikSpawner>().playBtn);
                }
                break;
            // Skipped and failed views grant nothing.
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }
}
