// The back button; ChangeButton fades it out or back in, as HeartButton does, when the tray opens.
using UnityEngine;

public class BackButton : MonoBehaviour
{
	public delegate void BackButtonHandler();

	public Transform sprite;

	private bool isShown = true;

	private float tgScale = 1f;

	void Update()
	{
		tgScale = Mathf.Lerp(tgScale, isShown ? 1 : 0, Time.deltaTime * 10);
		sprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, tgScale);
	}

	public void ChangeButton()
	{
		isShown = !isShown;
	}
}
