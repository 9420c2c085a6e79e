/*
 * Holds at most one touch at a time. A press on col is claimed and marked Used. The button acts
 * only if that same touch is released still over col, so sliding off cancels. OnRelease plays the
 * open or close sound, toggles BottomSunbanJojulja, animates the button and refreshes the icons.
 */
using UnityEngine;
using System.Collections.Generic;

// Opens and closes the bottom tray (ink, moulds, packages); an ink mark tells that new ink is waiting.
public class TrayBottomButton : MonoBehaviour
{
	public Collider col;
	public GameObject trayP;
	public GameObject trayOn;
	public GameObject trayOff;
	public GameObject inkMark;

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

	public void OnRelease()
	{
		BottomSunbanJojulja tray = Singleton<BottomSunbanJojulja>.Instance;
		PicaSoriJungsim sori = Singleton<PicaSoriJungsim>.Instance;
		// The sound is chosen before the toggle, while IsClosed still tells the old state.
		Singleton<SoriJojulja>.Instance.PlayEffect(tray.IsClosed ? sori.TrayOpen : sori.TrayClose, 0.3f);
		if (tray.IsClosed)
			tray.Open();
		else
			tray.Close();
		trayP.GetComponent<Animation>().Play("buttonAnim");
		ChangeButton();
	}

	public void ChangeButton()
	{
		// The icons are read from the tray's state rather than flipped, so calling this after any
		// outside open or close keeps them in step.
		bool open = !Singleton<BottomSunbanJojulja>.Instance.IsClosed;
		trayOn.SetActive(open);
		trayOff.SetActive(!open);
	}

	public void changeInkButtonOn()
	{
		inkMark.SetActive(true);
	}

	public void changeInkButtonOff()
	{
		inkMark.SetActive(false);
	}

	bool TouchFilter(MTouch t)
	{
		RaycastHit hit;
		return col.Raycast(t.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
	}
}
