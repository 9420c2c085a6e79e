// Stand-in for the AdMob ad service (banner ads): it shows nothing and records what was asked, in order.
using System.Collections.Generic;

public class AdmobJojuljaBanner : Singleton<AdmobJojuljaBanner>
{
	public readonly List<string> Requests = new List<string>();

	public void ShowBanner()
	{
		Requests.Add("ShowBanner");
	}
}
