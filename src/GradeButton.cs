// The grade button's counter: the progress GradeUI worked out for the current tier.
using UnityEngine;

public class GradeButton : MonoBehaviour
{
	public TextMesh tm;

	public void UpdateUI()
	{
		GradeUI ui = Singleton<GradeUI>.Instance;
		tm.text = ui.curGradeVal + "/" + ui.maxGradeVal;
	}
}
