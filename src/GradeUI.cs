/*
 * Shows progress through four grade tiers from a stored grade count. UpdateUI adds a step to the
 * count kept by LocalDataController, saves it, and picks the tier the total falls in. Each tier's
 * GradeUIIcon then shows either its icon or a question mark, with text giving progress over that
 * tier's size. When a later update lands in a different tier, upgradeEffectOnCo shows the upgrade
 * effect for 1.5 seconds with that tier's sprite. A press on the exit collider stops all sound
 * effects.
 */
using UnityEngine;
using System.Collections;


public class GradeUI : Singleton<GradeUI>
{
	public GradeUIIcon gradeA;
	public GradeUIIcon gradeB;
	public GradeUIIcon gradeC;
	public GradeUIIcon gradeD;

	public int gradeANum;
	public int gradeBNum;
	public int gradeCNum;
	public int gradeDNum;
	/// <summary>
	/// Tier index (0 to 3) last shown. It is -1 until the first UpdateUI, which lets that first
	/// call set the tier without playing the upgrade effect.
	/// </summary>
	public int curGradeIdxVal = -1;


	public Collider exitButton;
	MTouch touch;
	
	public int curGradeVal;
	public int maxGradeVal;
	public GradeButton gradeButton;

	public GameObject upgradeEffect;
	UpgradeUI upUI;

	void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		UpdateUI(0);

		// Fetched after UpdateUI(0). That first call only moves curGradeIdxVal from -1 to a tier
		// index, so it never starts the coroutine that reads upUI.
		upUI = upgradeEffect.GetComponent<UpgradeUI>();
	}

	// i : n grade 단계 오른다는 뜻!!
	public void UpdateUI (int i)
	{
		int num = LocalDataController.Instance.GetGradeNum();
		// The argument is a delta: the stored count grows by i and is saved before the display is
		// chosen, e.g. a stored 4 with i = 1 saves 5.
		num += i;
		LocalDataController.Instance.SetGradeNum(num);
		Debug.Log(num);
		if(num >= 0 && num < gradeANum)
		{
			Debug.Log("aaaaaa" + num + " " + gradeANum);

			gradeA.SetOnIcon();
			gradeB.SetOnQuestion();
			gradeC.SetOnQuestion();
			gradeD.SetOnQuestion();

			// With gradeANum 5 and num 3, tier A reads 3/5.
			gradeA.SetTextMesh(num, gradeANum);
			curGradeVal = num;
			maxGradeVal = gradeANum;
			// upgrade effect!
			if(curGradeIdxVal == -1)
			{
				curGradeIdxVal = 0;
			}
			else if(curGradeIdxVal != 0)
			{
				curGradeIdxVal = 0;
				// Reached only when this is not the first update and the tier differs from the
				// last one shown. curGradeIdxVal is already updated, so the coroutine picks this
				// tier's sprite.
				StartCoroutine(upgradeEffectOnCo());
				
			}
			curGradeIdxVal = 0;

		}
		else if (num >= gradeANum && num < (gradeBNum + gradeANum))
		{
			Debug.Log("bbbbb" + (num-gradeANum) + " " + gradeBNum);

			gradeA.SetOnIcon();
			gradeB.SetOnIcon();
			gradeC.SetOnQuestion();
			gradeD.SetOnQuestion();

			gradeA.SetTextMesh(gradeANum, gradeANum);
			// Tier B counts past tier A: with gradeANum 5 and num 7, it shows 2 over gradeBNum.
			gradeB.SetTextMesh(num - gradeANum, gradeBNum);

			curGradeVal = num - gradeANum;
			maxGradeVal = gradeBNum;
			// upgrade effect!
			if(curGradeIdxVal == -1)
			{
				curGradeIdxVal = 1;
			}
			else if(curGradeIdxVal != 1)
			{
				curGradeIdxVal = 1;
				StartCoroutine(upgradeEffectOnCo());
			}
			curGradeIdxVal = 1;
		}
		else if (num >= gradeBNum && num < (gradeCNum + gradeBNum + gradeANum))
		{
			Debug.Log("cccc" + (num-gradeANum-gradeBNum) + " " + gradeCNum);

			gradeA.SetOnIcon();
			gradeB.SetOnIcon();
			gradeC.SetOnIcon();
			gradeD.SetOnQuestion();

			gradeA.SetTextMesh(gradeANum, gradeANum);
			gradeB.SetTextMesh(gradeBNum, gradeBNum);
			gradeC.SetTextMesh(num - (gradeANum + gradeBNum), gradeCNum);

			curGradeVal = num - (gradeANum + gradeBNum);
			maxGradeVal = gradeCNum;
			// upgrade effect!
			if(curGradeIdxVal == -1)
			{
				curGradeIdxVal = 2;
			}
			else if(curGradeIdxVal != 2)
			{
				curGradeIdxVal = 2;
				StartCoroutine(upgradeEffectOnCo());
			}
			curGradeIdxVal = 2;
		}
		else if (num >= gradeCNum && num < (gradeDNum + gradeCNum + gradeBNum + gradeANum))
		{
			Debug.Log("dddd" + (num-gradeANum-gradeBNum-gradeCNum) + " " + gradeDNum);

			gradeA.SetOnIcon();
			gradeB.SetOnIcon();
			gradeC.SetOnIcon();
			gradeD.SetOnIcon();

			gradeA.SetTextMesh(gradeANum, gradeANum);
			gradeB.SetTextMesh(gradeBNum, gradeBNum);
			gradeC.SetTextMesh(gradeCNum, gradeCNum);
			gradeD.SetTextMesh(num - (gradeANum + gradeBNum + gradeCNum), gradeDNum);

			curGradeVal = num - (gradeANum + gradeBNum + gradeCNum);
			maxGradeVal = gradeDNum;
			// upgrade effect!
			if(curGradeIdxVal == -1)
			{
				curGradeIdxVal = 3;
			}
			else if(curGradeIdxVal != 3)
			{
				curGradeIdxVal = 3;
				StartCoroutine(upgradeEffectOnCo());
			}
			curGradeIdxVal = 3;
		}
		else
		{
			// When no tier range matches, such as for a negative count, the icons, curGradeVal and
			// maxGradeVal stay as they were, and every tier's text reads full.
			gradeA.SetTextMesh(gradeANum, gradeANum);
			gradeB.SetTextMesh(gradeBNum, gradeBNum);
			gradeC.SetTextMesh(gradeCNum, gradeCNum);
			gradeD.SetTextMesh(gradeDNum, gradeDNum);
		}

		Debug.Log(LocalDataController.Instance.GetGradeNum());
		Debug.Log(curGradeVal + " " + maxGradeVal);
		gradeButton.UpdateUI();
	}
	
	public void OnTouch(System.Collections.Generic.List<MTouch> touches)
	{
		if( touch == null)
		{
			// press 된 touch 가 있는가
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
			if( touch != null )
			{
				// Each claimed press stops all effects and is handled and cleared in this same
				// call, so no release tracking is needed.
				Singleton<SoriJojulja>.Instance.StopAllEffects();			
				if( TouchFilter(touch) ) {
					ClickBtn();
				}
				touch = null;
			}
		}
	}

	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		// Rays come from the GUI camera, reach 1000 units and test only exitButton.
		return exitButton.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000);
	}

	void ClickBtn ()
	{

	}

	public IEnumerator upgradeEffectOnCo()
	{
		// The sprite is chosen from curGradeIdxVal, which UpdateUI sets before starting this
		// coroutine.
		if(curGradeIdxVal == 0)
		{
			upUI.grade.sprite = upUI.spriteA;
		}
		else if(curGradeIdxVal == 1)
		{
			upUI.grade.sprite = upUI.spriteB;
		}
		else if(curGradeIdxVal == 2)
		{
			upUI.grade.sprite = upUI.spriteC;
		}
		else if(curGradeIdxVal == 3)
		{
			upUI.grade.sprite = upUI.spriteD;
		}

		upgradeEffect.gameObject.SetActive(true);
		// WaitForSeconds counts scaled time, so the 1.5 seconds stretch when Time.timeScale is
		// reduced.
		yield return new WaitForSeconds(1.5f);
		upgradeEffect.gameObject.SetActive(false);
		yield return null;
	}
}
