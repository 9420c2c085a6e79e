/*
 * Display for one grade tier: SetOnIcon and SetOnQuestion each show one of the icon or the
 * question mark and hide the other, and the text reads like 3/5.
 */
using UnityEngine;

public class GradeUIIcon : MonoBehaviour
{
	public GameObject icon;
	public GameObject questionMark;
	public TextMesh tm;

	public void SetOnIcon()
	{
		icon.SetActive(true);
		questionMark.SetActive(false);
	}

	public void SetOnQuestion()
	{
		icon.SetActive(false);
		questionMark.SetActive(true);
	}

	public void SetTextMesh(int a, int b)
	{
		tm.text = a + "/" + b;
	}
}
