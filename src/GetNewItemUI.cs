/*
 * Confirms unlocking a new item in a GUI dialog. A press on the yes collider unlocks the currently
 * selected item through its matching tray component, destroys that component's play button,
 * subtracts 20 hearts and hides the dialog. A press on the no collider only hides the dialog. A
 * press is held until release so that one press acts once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetNewItemUI : MonoBehaviour
{
	protected MTouch touch;

	public Collider yes;

	public Collider no;

	public void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch), TouchWoosun.GUI);
	}

	public void OnTouch(List<MTouch> touches)
	{
		if (this.touch == null)
		{
			// This call takes no touch list, and the ray comes from the GUI camera.
			this.touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(this.yesTouchFilter), false);
			if (this.touch != null)
			{
				GameObject item = Singleton<GuiJojulja>.Instance.curSelectedItem;
				// Only the first matching component type in this order is unlocked.
				if (item.GetComponent<BottomTrayDecoItem>() != null)
				{
					item.GetComponent<BottomTrayDecoItem>().UnlockItem();
					UnityEngine.Object.Destroy(item.GetComponent<BottomTrayDecoItem>().playBtn);
				}
				else if (item.GetComponent<BottomTrayPippingItem>() != null)
				{
					item.GetComponent<BottomTrayPippingItem>().UnlockItem();
					UnityEngine.Object.Destroy(item.GetComponent<BottomTrayPippingItem>().playBtn);
				}
				else if (item.GetComponent<BottomTrayCream>() != null)
				{
					item.GetComponent<BottomTrayCream>().UnlockItem();
					UnityEngine.Object.Destroy(item.GetComponent<BottomTrayCream>().playBtn);
				}
				else if (item.GetComponent<BottomTraySauceItem>() != null)
				{
					item.GetComponent<BottomTraySauceItem>().UnlockItem();
					UnityEngine.Object.Destroy(item.GetComponent<BottomTraySauceItem>().playBtn);
				}
				else if (item.GetComponent<BottomTrayItem>() != null)
				{
					item.GetComponent<BottomTrayItem>().UnlockItem();
					UnityEngine.Object.Destroy(item.GetComponent<BottomTrayItem>().playBtn);
				}
				else if (item.GetComponent<BottomTrayParticleItem>() != null)
				{
					item.GetComponent<BottomTrayParticleItem>().UnlockItem();
					UnityEngine.Object.Destroy(item.GetComponent<BottomTrayParticleItem>().playBtn);
				}
				else if (item.GetComponent<BottomTrayBoxItem>() != null)
				{
					item.GetComponent<BottomTrayBoxItem>().UnlockItem();
					UnityEngine.Object.Destroy(item.GetComponent<BottomTrayBoxItem>().playBtn);
				}
				else if (item.GetComponent<BottomTrayRibbonItem>() != null)
				{
					item.GetComponent<BottomTrayRibbonItem>().UnlockItem();
					UnityEngine.Object.Destroy(item.GetComponent<BottomTrayRibbonItem>().playBtn);
				}
				else if (item.GetComponent<NangjangEumsikSpawner>() != null)
				{
					item.GetComponent<NangjangEumsikSpawner>().UnlockItem();
					UnityEngine.Object.Destroy(item.GetComponent<NangjangEumsikSpawner>().playBtn);
				}
				// Costs 20 hearts on every confirmed unlock.
				LocalDataController.Instance.SetHeartNum(LocalDataController.Instance.GetHeartNum() - 20);
				base.gameObject.SetActive(false);
			}
			// The no button is tested only when yes missed; after a yes hit the touch is already
			// set and the hide below runs again.
			this.touch = this.touch ?? TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(this.noTouchFilter), false);
			if (this.touch != null)
			{
				base.gameObject.SetActive(false);
			}
		}
		else if (this.touch.State == MTouchState.Release)
		{
			this.touch = null;
		}
	}

	protected bool yesTouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return this.yes.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
	}

	protected bool noTouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return this.no.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
	}
}
