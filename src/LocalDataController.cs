/*
 * The game's saved data, kept in PlayerPrefs: hearts, grade, the extra items unlocked by an ad or
 * by hearts, the parent mode, the ads mode and the unlock-all purchase. Nothing here turns the
 * purchase on or the ads off: with nothing saved, ads mode is Ads_On and GetUnlockItem() is 0.
 */
using UnityEngine;

public class LocalDataController
{
	public static readonly LocalDataController Instance = new LocalDataController();

	public int GetHeartNum()
	{
		return PlayerPrefs.GetInt("HeartNum", 0);
	}

	public void SetHeartNum(int hearts)
	{
		PlayerPrefs.SetInt("HeartNum", hearts);
		PlayerPrefs.Save();
	}

	public int GetGradeNum()
	{
		return PlayerPrefs.GetInt("GradeNum", 0);
	}

	public void SetGradeNum(int grade)
	{
		PlayerPrefs.SetInt("GradeNum", grade);
		PlayerPrefs.Save();
	}

	public int GetUnlockItem()
	{
		return PlayerPrefs.GetInt("UnlockItem", 0);
	}

	public int GetAdsMode()
	{
		return PlayerPrefs.GetInt("AdsMode", (int)InAppToggles.Mode.Ads_On);
	}

	public void SetParentMode(int mode)
	{
		PlayerPrefs.SetInt("ParentMode", mode);
		PlayerPrefs.Save();
	}

	public bool ExFoodPossible(int idx)
	{
		return IsUnlocked("ExFood" + idx);
	}

	public void SetExFood(int idx)
	{
		Unlock("ExFood" + idx);
	}

	// A reward with no item named unlocks the first extra food still locked (they count from 1).
	public void SetExFood()
	{
		int idx = 1;
		while (ExFoodPossible(idx))
			idx++;
		SetExFood(idx);
	}

	public bool ExDecoBoxPossible(int idx)
	{
		return IsUnlocked("DecoBox" + idx);
	}

	public void SetDecoBox(int idx)
	{
		Unlock("DecoBox" + idx);
	}

	public bool ExSaucePossible(int idx)
	{
		return IsUnlocked("Sauce" + idx);
	}

	public void SetSauce(int idx)
	{
		Unlock("Sauce" + idx);
	}

	public bool ExTopingPipperPossible(int idx)
	{
		return IsUnlocked("TopingPipper" + idx);
	}

	public void SetTopingPipper(int idx)
	{
		Unlock("TopingPipper" + idx);
	}

	public bool ExTopingPowderPossible(int idx)
	{
		return IsUnlocked("TopingPowder" + idx);
	}

	public void SetTopingPowder(int idx)
	{
		Unlock("TopingPowder" + idx);
	}

	private bool IsUnlocked(string key)
	{
		return PlayerPrefs.GetInt(key, 0) == 1;
	}

	private void Unlock(string key)
	{
		PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.Save();
	}
}
