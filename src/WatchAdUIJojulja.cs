/*
 * Reacts to touches on a reward-ad popup through the GUI touch layer registered in Start. A press
 * on the hide collider deletes the gift box and hides the ad UI. A press on the get-it collider
 * asks for a reward ad, and that press is held in touch until it is released, so one press
 * requests one ad.
 */
using UnityEngine;

public class WatchAdUIJojulja : MonoBehaviour
{
    public Collider getItCol;
	public Collider hideCol;

	protected MTouch touch;

    // Use this for initialization
    public void Start()
    {
        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch), TouchWoosun.GUI);
	}
	

	public void OnTouch(System.Collections.Generic.List<MTouch> touches)
    {
		MTouch hideTouch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(HideTouchFilter), false);
		if (hideTouch != null)
        {
            Singleton<GiftBoxController>.Instance.DeleteGiftBox();
            Singleton<GuiJojulja>.Instance.HideAdsUI();
		}
		if (touch == null)
        {
			touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(GetItTouchFilter), false);
			if (touch != null)
            {
				Singleton<UnityAdsJojulja>.Instance.ShowRewardAdGiftBox();
			}
		}
        else if (touch.State == MTouchState.Release)
        {
			touch = null;
        }
    }

	protected bool GetItTouchFilter(MTouch touch)
    {
		RaycastHit hit;
		// The ray is built from the GUI camera and tested against this collider only, up to 1000
		// units.
		if (getItCol.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000))
        {
			return true;
		}
		return false;
	}

	protected bool HideTouchFilter(MTouch touch)
    {
		RaycastHit hit;
		if (hideCol.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000))
        {
			return true;
		}
		return false;
	}
}
