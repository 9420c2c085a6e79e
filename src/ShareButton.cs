using UnityEngine;

// A button that shrinks away while the tray is open and grows back when it closes.
public class ShareButton : MonoBehaviour
{
	bool isOn = true;
	Vector3 orgScale;

	void Start()
	{
		orgScale = transform.localScale;
	}

	void Update()
	{
		transform.localScale = Vector3.Lerp(transform.localScale, isOn ? orgScale : Vector3.zero, Time.deltaTime * 10f);
	}

	public void ChangeButton()
	{
		isOn = !isOn;
	}
}
