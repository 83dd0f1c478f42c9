// Stands in for Unity Ads (UnityEngine.Advertisements) as UnityAdsController calls it: no ad is shown; Show logs and
// calls back with Finished, as a player who watched the ad to its end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static void Initialize(string appId, bool testMode)
		{
			isInitialized = true;
			Debug.Log("Unity Ads: init");
		}

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("Unity Ads: ad shown" + (zoneId == null ? "" : " in zone " + zoneId));
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
