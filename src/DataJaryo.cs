/*
 * Remembers when the player left (SaveLastTime, in saved data as UTC ticks). CalcOpenTime sets
 * isStarving when at least StarvingHours have passed since then; with no saved time it is false.
 */
using System;
using UnityEngine;

public class DataJaryo : Singleton<DataJaryo>
{
	public float StarvingHours = 24f;

	public bool isStarving;

	public void SaveLastTime()
	{
		PlayerPrefs.SetString("LastTime", DateTime.UtcNow.Ticks.ToString());
		PlayerPrefs.Save();
	}

	public void CalcOpenTime()
	{
		isStarving = false;
		if (!PlayerPrefs.HasKey("LastTime"))
			return;
		TimeSpan away = DateTime.UtcNow - new DateTime(long.Parse(PlayerPrefs.GetString("LastTime")), DateTimeKind.Utc);
		isStarving = away.TotalHours >= StarvingHours;
	}
}
