/*
 * Uses the same press-then-release-over-col handling at GUI priority. A release asks
 * BottomDecoSunbanJojulja to show this tab's idx and plays the tab animation. It then refreshes
 * every tab in GuiJojulja.trayBottomDecoButton, so only the tab matching the tray's currentIdx
 * stays lit.
 */
using UnityEngine;
using System.Collections.Generic;

// A tab of the decoration tray: picks its item set; its icon is lit while its set is open.
public class TrayBottomDecoButton : MonoBehaviour
{
	public Collider col;
	public GameObject trayP;
	public GameObject trayOn;
	public GameObject trayOff;
	public int idx;

	MTouch touch;

	void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);
			if (touch != null)
				touch.Used = true;
		}
		else if (touch.State == MTouchState.Release)
		{
			if (TouchFilter(touch))
				OnRelease();
			touch = null;
		}
	}

	void OnRelease()
	{
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.ToolBackButton, 1f);
		Singleton<BottomDecoSunbanJojulja>.Instance.OnItemChange(idx);
		trayP.GetComponent<Animation>().Play("buttonAnimDeco");
		// Each listed object must carry a TrayBottomDecoButton, or GetComponent gives null and the
		// loop throws.
		foreach (GameObject button in Singleton<GuiJojulja>.Instance.trayBottomDecoButton)
			button.GetComponent<TrayBottomDecoButton>().ChangeButton();
	}

	public void ChangeButton()
	{
		BottomDecoSunbanJojulja tray = Singleton<BottomDecoSunbanJojulja>.Instance;
		// A tab is lit only while the tray is open and showing its set; with the tray closed,
		// every tab shows off.
		bool on = !tray.IsClosed && tray.currentIdx == idx;
		trayOn.SetActive(on);
		trayOff.SetActive(!on);
	}

	bool TouchFilter(MTouch t)
	{
		RaycastHit hit;
		return col.Raycast(t.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
	}
}
