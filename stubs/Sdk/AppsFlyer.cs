// Stands in for the AppsFlyer tracking plugin (static AppsFlyer) as AppsFlyerHelper calls it: each call is logged and
// does nothing else.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	static void Log(string call) { Debug.Log("AppsFlyer: " + call); }

	public static void setIsDebug(bool shouldEnable) { Log("setIsDebug " + shouldEnable); }
	public static void setAppsFlyerKey(string key) { Log("setAppsFlyerKey " + key); }
	public static void setAppID(string appID) { Log("setAppID " + appID); }
	public static void loadConversionData(string callbackObject, string callbackMethod) { Log("loadConversionData " + callbackObject + "." + callbackMethod); }
	public static void trackAppLaunch() { Log("trackAppLaunch"); }

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Log("trackRichEvent " + eventName + " {" + string.Join(", ", eventValues.Select(p => p.Key + ": " + p.Value)) + "}");
	}
}
