// Stand-in for the AdMob ad service (interstitial ads): it shows nothing and records what was asked, in order.
using System.Collections.Generic;

public class AdmobJojulja : Singleton<AdmobJojulja>
{
	public readonly List<string> Requests = new List<string>();

	public void LoadAd()
	{
		Requests.Add("LoadAd");
	}

	public void ShowAd()
	{
		Requests.Add("ShowAd");
	}

	public void ShowAdRoutine()
	{
		Requests.Add("ShowAdRoutine");
	}
}
