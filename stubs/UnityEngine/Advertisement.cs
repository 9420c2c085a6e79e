// Stand-in for the Unity Ads SDK: no ad is shown; Show answers with the result the Host set (Skipped by default, so no reward comes free).
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool IsReady(string placementId) { return true; }
		public static void Show(string placementId, ShowOptions showOptions) { showOptions?.resultCallback?.Invoke(Host.AdResult); }
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public enum ShowResult { Failed, Skipped, Finished }
}
