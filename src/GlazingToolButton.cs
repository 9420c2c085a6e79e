// The glazing tool's tray button: trayOnF shows its "on" face and moves the camera aside for the tray, trayOffF
// shows its "off" face and brings the camera back.
using UnityEngine;

public class GlazingToolButton : MonoBehaviour
{
	public Transform trayOn;
	public Transform trayOff;

	public void trayOnF()
	{
		trayOn.gameObject.SetActive(true);
		trayOff.gameObject.SetActive(false);
		Singleton<GlazingController>.Instance.SetCamPosAOff();
	}

	public void trayOffF()
	{
		trayOn.gameObject.SetActive(false);
		trayOff.gameObject.SetActive(true);
		Singleton<GlazingController>.Instance.SetCamPosAOn();
	}
}
