/*
 * Static helpers that start AppsFlyer tracking once and send purchase and level events as string
 * dictionaries. Init sets the key and app ID, asks for conversion data delivered to the
 * "didReceiveConversionData" method on the "AppsFlyerTrackerCallbacks" object, and records the
 * launch.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerHelper {

    private static bool isInited;
    public static string currency = "USD";

    public static void Init() {
        // The flag makes later Init calls do nothing.
        if(!isInited) {
            isInited = true;
            Debug.Log("Start AppsFlyer initialization");
            AppsFlyer.setIsDebug(Debug.isDebugBuild);
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("YOUR_APP_ID");
            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData");
            AppsFlyer.trackAppLaunch();
        }
    }

    public static void SendRevenue(string price, string id) {
        // Currency must be non-null and exactly three characters, such as the default "USD";
        // otherwise the purchase is only logged and no event is sent.
        if(currency != null && currency.Length == 3) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("af_currency", currency);
            data.Add("af_revenue", price);
            // Each purchase is sent as a quantity of one.
            data.Add("af_quantity", "1");
            data.Add("af_content_id", id);
            AppsFlyer.trackRichEvent("af_purchase", data);
            Debug.Log("af_purchase: " + price + " " + currency + " " + id);
        } else {
            Debug.Log("Currency is not in a legal format");
        }
    }

    public static void SendLevelAchieved(string level) {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("af_level", level);
        AppsFlyer.trackRichEvent("af_level_achieved", data);
    }

    public static void SendLevelCompleted(string level) {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("af_level", level);
        // The event name comes from the level, so level "3" sends "3_level_completed", and each
        // level gets its own event name.
        AppsFlyer.trackRichEvent(level + "_level_completed", data);
    }
}
