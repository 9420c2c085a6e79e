/*
 * A press on col is claimed and marked Used, and the button acts only if that touch is released
 * still over col. The release toggles SunbanJojulja with the matching sound and plays the button
 * animation. It then refreshes this icon and asks the back button to update its own.
 */
using UnityEngine;
using System.Collections.Generic;

// Opens and closes the side tray; its icon shows whether the tray is open.
public class TrayButton : MonoBehaviour
{
	public Collider col;
	public GameObject trayP;
	public GameObject trayOn;
	public GameObject trayOff;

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
		SunbanJojulja tray = Singleton<SunbanJojulja>.Instance;
		PicaSoriJungsim sori = Singleton<PicaSoriJungsim>.Instance;
		// The sound is picked before the toggle, while IsClosed still holds the old state.
		Singleton<SoriJojulja>.Instance.PlayEffect(tray.IsClosed ? sori.TrayOpen : sori.TrayClose, 0.3f);
		if (tray.IsClosed)
			tray.Open();
		else
			tray.Close();
		trayP.GetComponent<Animation>().Play("buttonAnim");
		ChangeButton();
		Singleton<GuiJojulja>.Instance.backButton.GetComponent<BackButton>().ChangeButton();
	}

	public void ChangeButton()
	{
		// Both icons follow the tray's IsClosed, so the pair always shows exactly one.
		bool open = !Singleton<SunbanJojulja>.Instance.IsClosed;
		trayOn.SetActive(open);
		trayOff.SetActive(!open);
	}

	bool TouchFilter(MTouch t)
	{
		RaycastHit hit;
		return col.Raycast(t.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
	}
}
