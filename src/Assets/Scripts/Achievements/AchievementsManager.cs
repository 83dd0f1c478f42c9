/*
 * Keeps a progress counter per achievement condition, saves and restores those counters as JSON,
 * and reports newly met achievements through Unity's Social API. Counters are keyed by a condition
 * string. LoadFromSave seeds a zero counter for every condition in AchievementsLibrary,
 * WriteAchievemetProgress rebuilds a key from its arguments and adds to the matching counter, and
 * TryReportAchievement compares counters with each condition's needCount. A completed key is
 * recorded before it is reported, so it is never reported twice, and each new completion raises
 * the share flags and re-checks whether all conditions are met.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class AchievementsManager : MonoBehaviour {

    public static AchievementsManager instance {
        get;
        private set;
    }

    /// <summary>
    /// Reported once CheckAllComplete finds every library condition at or above its needCount.
    /// </summary>
    private const string ALL_ACHIEVEMNTS_COMPLETE_KEY = "ACHIEVEMENT_ID_PLACEHOLDER";

    private Dictionary<string, int> achievementsProgress = new Dictionary<string, int>();
    /// <summary>
    /// Condition keys already completed; TryReportAchievement stops early for any key listed here.
    /// </summary>
    private List<string> completed = new List<string>();

    /// <summary>
    /// Set on each completion and never cleared in this class; achievementForShare keeps the
    /// library id of the latest completed achievement.
    /// </summary>
    public bool needShowAchievementsShare;
    public int achievementForShare;

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// Expects {"progress": {key: int}, "completed": [key, ...]}. With null data or missing
    /// sections it ends with a zero counter for every library condition and an empty completed
    /// list, and saved keys the library doesn't know are kept.
    /// </summary>
    public void LoadFromSave(JObject data) {
        Dictionary<string, int> achievementsProgr = new Dictionary<string, int>();
        if (data != null && data["progress"] != null) {
            var jObj = data["progress"] as JObject;
            foreach (var keyVal in jObj) {
                achievementsProgr.Add (keyVal.Key, (int)keyVal.Value);
            }
        }

        string condStr = string.Empty;
        // Seeding gives each library condition a counter, so later increments and threshold checks
        // find it.
        foreach (var item in AchievementsLibrary.instance.items) {
            condStr = item.achievementCondition.toString;
            if (!achievementsProgr.ContainsKey (condStr)) {
                achievementsProgr.Add (condStr, 0);
            }
        }
        achievementsProgress = achievementsProgr;
        completed.Clear ();

        if (data != null && data["completed"] != null) {
            var jArray = data["completed"] as JArray;
            foreach (var key in jArray) {
                completed.Add (key.ToString ());
            }
        }
    }

    public JObject ToJson() {
        JObject jObj = new JObject ();
        foreach (var item in achievementsProgress) {
            jObj.Add (item.Key, item.Value);
        }

        JArray jArr = new JArray ();
        foreach (var item in completed) {
            jArr.Add (item);
        }

        return new JObject () { 
            { "progress", jObj },
            { "completed", jArr }
        };
    }

    /// <summary>
    /// Builds the key by plain concatenation, e.g. type "jump" and main "pit" with the defaults
    /// give "jumppitnone". A key with no counter isn't counted, but its conditions are still
    /// checked.
    /// </summary>
    public void WriteAchievemetProgress(string type, string main, string optional = "none", string targetInfo = "", int progressCount = 1) {
        string condStr = type + main.ToString () + optional.ToString () + targetInfo;
        if (achievementsProgress.ContainsKey (condStr)) {
            achievementsProgress[condStr] += progressCount;
        }

        var condits = AchievementsLibrary.instance.GetAchievementsByConditionKey (condStr);
        if (condits != null) {
            foreach (var condit in condits) {
                TryReportAchievement (condit);
            }
        } 
    }

    private void TryReportAchievement(AchievementCondition condition) {
        string condStr = condition.toString;
        if (completed.Exists (i => i == condStr)) {
            return;
        }
        // A counter at or above needCount completes the condition, e.g. with needCount 5 the write
        // that brings the counter to 5 completes it.
        if (achievementsProgress.ContainsKey (condStr) && achievementsProgress [condStr] >= condition.needCount) {
            completed.Add (condStr);
            needShowAchievementsShare = true;

            // Without a library entry the key is still marked completed, but nothing is sent to
            // the platform.
            var libAchiv = AchievementsLibrary.instance.GetByCondition (condition);
            if (libAchiv != null) {
                achievementForShare = libAchiv.id;
                ReportAchievement (libAchiv.googleAchievemetID);
            }

            CheckAllComplete ();
        }
    }

    /// <summary>
    /// Returns at the first unmet condition; with an empty library it reports straight away.
    /// </summary>
    private void CheckAllComplete() {
        string condStr = string.Empty;
        foreach (var item in AchievementsLibrary.instance.items) {
            condStr = item.achievementCondition.toString;
            if (!achievementsProgress.ContainsKey (condStr) || achievementsProgress[condStr] < item.achievementCondition.needCount) {
                return;
            }
        }
        ReportAchievement(ALL_ACHIEVEMNTS_COMPLETE_KEY);
    }

    /// <summary>
    /// Обращаемя к публичному методу для проверки выполненния прогресса
    /// </summary>
    public void CheckForReport() {
        // Re-checks every condition, so counters that already meet their thresholds, such as ones
        // restored by LoadFromSave, get reported without new progress.
        foreach (var item in AchievementsLibrary.instance.items) {
            TryReportAchievement(item.achievementCondition);
        }
    }

    /// <summary>
    /// Signs in first when needed. 100 marks the achievement fully done, the result callback is
    /// null, and a failed sign-in only logs a warning without retrying.
    /// </summary>
    private void ReportAchievement(string key) {
        if (!Social.localUser.authenticated) {
            Social.localUser.Authenticate ((bool success)=> {
                if (success){
                    Social.ReportProgress (key, 100.0f, null); 
                }
                else{
                    Debug.LogWarning ("Authenticate Google Play Services Error");
                }
            }); 
        }
        else{
            Social.ReportProgress (key, 100.0f, null); 
        }
    }
}
