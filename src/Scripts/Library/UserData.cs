/*
 * Holds per-run statistics and saved player data. LevelStatistics is a lazily created singleton.
 * Once OnPlayerReady subscribes it to the character's trigger event, it sorts each touched Cell
 * into obstacle, cabbage, coin or boost, builds count keys and reports them to QuestManager and
 * AchievementsManager, and it tracks distance covered under boosts. Reset unsubscribes the handler
 * and drops the instance, so the next access starts a fresh run. PlayerBoostsData, PlayerBuffsData
 * and PlayerLocationData keep int-keyed tables that round-trip through JSON objects keyed by the
 * ids as strings. NewsData reads fields from a JSON token, and DistanceInfo carries the distance
 * counters passed to quest reporting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;

public class FriendData {
    public string name;
    public string avatar;
}

public class LevelStatistics
{
    /// <summary>
    /// Its "without" counters are zeroed by the Reset… methods below whenever a coin, a cabbage or
    /// an obstacle event interrupts a streak.
    /// </summary>
    public DistanceInfo distanceInfo = new DistanceInfo();
    public bool boostUsed;
    public bool coins;
    public int pickedUpBoostID;
    public int currentBoostDistance;
    /// <summary>
    /// Accumulated boost distance per boost id; ReportDistanceQuest hands this same dictionary to
    /// distanceInfo by reference.
    /// </summary>
    Dictionary<int, int> boostsDistance = new Dictionary<int, int>();
    /// <summary>
    /// Cleared after every report, so it never holds more than one key at a time; collectCounts is
    /// not cleared and keeps growing for the whole run.
    /// </summary>
    Dictionary<string, int> obstaclesActionsCount = new Dictionary<string, int>();
    Dictionary<string, int> collectCounts = new Dictionary<string, int>();
    public int simpleDistance;

    static LevelStatistics instance;

    /// <summary>
    /// A private constructor leaves Instance as the only way to create the object; Reset sets it
    /// back to null.
    /// </summary>
    private LevelStatistics() { }

    public static LevelStatistics Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LevelStatistics();
            }

            return instance;
        }
    }

    int startBoostDistance;
    bool nextLocationUnlocked;

    public void OnPlayerReady()
    {
        // Quest progress is reset and the unlock state is recorded before any trigger events can
        // arrive, so CheckNextLevelUnlocked compares against the state at the start of the run.
        QuestManager.instance.currentLevelQuest.ResetQuestProgress();
        MarkForUnlockCheck();

        Player.Contollers.character.OnTriggerEnter += OnPlayerTriggerEnter;
    }

    /// <summary>
    /// The flag is only ever set to true here; a new instance created after Reset starts with
    /// false.
    /// </summary>
    void MarkForUnlockCheck()
    {
        if(GetConditionStarsToUnlock() <= UserData.instance.locations.GetRecord(LevelController.id))
        {
            nextLocationUnlocked = true;
        }
    }

    public bool CheckNextLevelUnlocked()
    {
        // Returns true when the current unlock condition differs from the flag recorded at the
        // start. For example, if the flag was false and the record now meets the required stars,
        // the result is true. If the flag was true and the condition still holds, the result is
        // false.
        return !(GetConditionStarsToUnlock() <= UserData.instance.locations.GetRecord(LevelController.id) == nextLocationUnlocked);
    }

    /// <summary>
    /// Returns the star count of the first location below the under-construction id whose unlock
    /// depends on the current level, excluding the current level itself. With no match it returns
    /// int.MaxValue, so the "&lt;= record" test fails for any smaller record.
    /// </summary>
    int GetConditionStarsToUnlock()
    {
        foreach (LocationLibItem location in LocationLibrary.instance.items)
        {
            if(location.id >= Controls.instance.underConstructionLocation)
                continue;
            if(location.unlockData.locationId == LevelController.id && location.id != LevelController.id)
            {
                return location.unlockData.count;
            }
        }
        return int.MaxValue;
    }

    void OnPlayerTriggerEnter(Collider2D collider)
    {
        // A collider without a Cell component gives null, which matches none of the type checks,
        // so it is ignored.
        Cell cell = collider.GetComponent<Cell>();

        if (cell is Obstacle)
        {
            CheckObstacle(cell as Obstacle);
        }
        else if (cell is Cabage)
        {
            CheckCabbage(cell as Cabage);
        }
        else if (cell is Coint)
        {
            CheckCoin(cell as Coint);
        }
        else if (cell is Boost)
        {
            CheckBoost(cell as Boost);
        }
    }

    /// <summary>
    /// The key is built from mobility or breakability, then the action, then the obstacle id. For
    /// example, a non-movable breakable obstacle with id 3 touched mid-jump gives
    /// "destroyablejump3".
    /// </summary>
    void CheckObstacle(Obstacle obstacle)
    {
        string key = string.Empty;

        if (obstacle.properties.isMovable)
        {
            key += "moving";
        }
        else if (obstacle.properties.isBreakable)
        {
            key += "destroyable";
            AchievementsManager.instance.WriteAchievemetProgress("Obstacle", "destruction", "destroyable");
        }
        else
        {
            key += "undestroyable";
        }

        PlayerStateController state = Player.Contollers.state;

        if(state.currentState == PlayerState.Jump)
        {
            key += "jump";

            if (obstacle.properties.isJumpable)
            {
                AchievementsManager.instance.WriteAchievemetProgress("Obstacle", "jump", "destroyable");
            }
            if (obstacle.properties.isPit)
            {
                AchievementsManager.instance.WriteAchievemetProgress("Obstacle", "jump", "none", "pit");
            }

        }
        else
        {
            // Compares the x positions after truncating them to int. When they are equal, the
            // touch always counts as "destruction" and resets the obstacle-free distance.
            if (((int)obstacle.transform.position.x) != (int)Player.Contollers.character.transform.position.x)
            {
                if (!obstacle.properties.isJumpable)
                {
                	if(Player.Contollers.character.primaryBoost.currentState == BoostState.Special)
                	{
                        key += "destruction";
                        AchievementsManager.instance.WriteAchievemetProgress("Obstacle", "destruction", "undestroyable");
                        // Goes through Instance rather than this; it is the same object as long as
                        // Reset has not been called.
                        LevelStatistics.Instance.ResetWithoutObstacleDistance();
                    }
                    else
                    {
	                    // An obstacle below the player's y adds no action and resets nothing, so
	                    // the key becomes something like "undestroyable5".
	                    if (obstacle.transform.position.y >= Player.Contollers.character.transform.position.y)
	                    {
	                        if (!obstacle.properties.isBreakable)
	                        {
	                            key += "dodge";
	                        }
	                        else
	                        {
	                            key += "destruction";
	                        }
	                        LevelStatistics.Instance.ResetWithoutObstacleDistance();
	                    }
                	}
                }
                else
                {
                    key += "destruction";
                    LevelStatistics.Instance.ResetWithoutObstacleDistance();
                }
            }
            else
            {
                key += "destruction";
                LevelStatistics.Instance.ResetWithoutObstacleDistance();
            }
        }

        key += obstacle.id;

        if(!obstaclesActionsCount.ContainsKey(key))
        {
            obstaclesActionsCount.Add(key, 1);
        }
        else
        {
            obstaclesActionsCount[key]++;
        }

        // Because the dictionary is cleared right after reporting, each report carries a single
        // key with count 1.
        QuestManager.instance.ReportObstacleQuest(obstaclesActionsCount);
        obstaclesActionsCount.Clear();
    }

    void CheckCoin(Coint coin)
    {
        // collectCounts persists for the run, so the third coin reports "coins" = 3; cabbage and
        // boost pickups below follow the same pattern.
        ResetWithoutCoinsDistance();
        string key = "coins";

        if (!collectCounts.ContainsKey(key))
        {
            collectCounts.Add(key, 1);
        }
        else
        {
            collectCounts[key]++;
        }

        QuestManager.instance.ReportCollectQuest(collectCounts);
        AchievementsManager.instance.WriteAchievemetProgress("Collect", "coins", "none");
        
    }

    void CheckCabbage(Cabage cabbage)
    {
        ResetWithoutCabbageDistance();
        string key = "cabbage";

        if (!collectCounts.ContainsKey(key))
        {
            collectCounts.Add(key, 1);
        }
        else
        {
            collectCounts[key]++;
        }

        QuestManager.instance.ReportCollectQuest(collectCounts);
        AchievementsManager.instance.WriteAchievemetProgress("Collect", "cabbage", "none");
    }

	void CheckBoost(Boost boost)
	{
		// Each boost id gets its own counter, for example "boost2".
		string key = "boost" + boost.id.ToString();
		
		if (!collectCounts.ContainsKey(key))
		{
			collectCounts.Add(key, 1);
		}
		else
		{
			collectCounts[key]++;
		}
        Debug.Log("boost is reported " + key);
		QuestManager.instance.ReportCollectQuest(collectCounts);
		AchievementsManager.instance.WriteAchievemetProgress("Collect", "boost", "none");
	}

    /// <summary>
    /// Records the distance at pickup, truncated to int; BoostFinish measures from this value, so
    /// it must follow a pickup.
    /// </summary>
    public void BoostPickUp(int boostID)
    {
        pickedUpBoostID = boostID;
        startBoostDistance = (int)Player.Contollers.character.passDistance;
    }

    public void BoostFinish()
    {
        // Picked up at 120 and finished at 180, the boost adds 60 to that boost id's total.
        // currentBoostDistance is zeroed afterwards so the next boost starts from 0.
        currentBoostDistance += (int)Player.Contollers.character.passDistance - startBoostDistance;
        if (boostsDistance.ContainsKey(pickedUpBoostID))
        {
            boostsDistance[pickedUpBoostID] += currentBoostDistance;
        }
        else
        {
            boostsDistance.Add(pickedUpBoostID, currentBoostDistance);
        }
        currentBoostDistance = 0;
        // Passes false, unlike the parameter's default, when reporting at the end of a boost.
        ReportDistanceQuest(false);
    }

    public void ResetWithoutObstacleDistance()
    {
        distanceInfo.withoutObstacleDistance = 0;
    }
    public void ResetWithoutCoinsDistance()
    {
        distanceInfo.withoutCoinsDistance = 0;
    }
    public void ResetWithoutCabbageDistance()
    {
        distanceInfo.withoutCabageDistance = 0;
    }

    public void ReportDistanceQuest(bool needAddDaily = true)
    {
        distanceInfo.boostsDistance = boostsDistance;
        QuestManager.instance.ReportDistanceQuest(distanceInfo, needAddDaily);
    }

    /// <summary>
    /// Unsubscribing before the instance is dropped stops the old object from receiving triggers;
    /// the next Instance access builds a new one with empty counts.
    /// </summary>
    public void Reset()
    {
        Player.Contollers.character.OnTriggerEnter -= OnPlayerTriggerEnter;
        QuestManager.instance.ResetDailyCollectCounts();
        instance = null;
    }
}

public class NewsData
{
    public int id;
    public string title;
    public string text;
    public string buttonTitle;
    public string target;
    public string link;
    public string pictureURL;

    /// <summary>
    /// Missing string keys become null. The JSON key "url" fills link and "preview" fills
    /// pictureURL.
    /// </summary>
    public NewsData(JToken token)
    {
        id = (int)token["id"];
        title = (string)token["title"];
        text = (string)token["text"];
        buttonTitle = (string)token["buttonTitle"];
        target = (string)token["target"];
        link = (string)token["url"];
        pictureURL = (string)token["preview"];
    }
}

public class PlayerBoostsData
{
    private Dictionary<int, int> boosts = new Dictionary<int, int>();

    public int GetCurrentLevel(int id)
    {
        if (boosts.ContainsKey(id))
            return boosts[id];

        return 0;
    }

    /// <summary>
    /// Each step adds one level, capped at 10; level 9 upgraded 3 times ends at 10. A count of zero
    /// or less changes nothing and creates no entry.
    /// </summary>
    public void Upgrade(int id, int upgradesCount=1)
    {
        for(int i=0; i<upgradesCount; i++)
        {
            int curLevel = 0;
            if (boosts.ContainsKey(id))
                curLevel = boosts[id];

            boosts[id] = curLevel + 1;

            if (boosts[id] > 10)
                boosts[id] = 10;
        }
    }

    /// <summary>
    /// Saved ids overwrite existing entries, and ids absent from the save keep their current
    /// levels.
    /// </summary>
    public void LoadFromSave(JToken source)
    {
        JObject target = JObject.Parse(source.ToString());

        foreach (KeyValuePair<string, JToken> boostPair in target)
        {
            int boostLevel = System.Convert.ToInt32(boostPair.Value);
            int boostID = System.Convert.ToInt32(boostPair.Key);
            boosts[boostID] = boostLevel;
        }
    }

    /// <summary>
    /// Levels are written as JSON strings; LoadFromSave converts them back with Convert.ToInt32.
    /// </summary>
    public JObject ToJson()
    {
        JObject target = new JObject();

        foreach (KeyValuePair<int, int> boostPair in boosts)
        {
            string boostID = boostPair.Key.ToString();
            string boostLevel = boostPair.Value.ToString();
            target.Add(boostID, boostLevel);
        }

        return target;
    }
}

public class PlayerBuffsData
{
    private Dictionary<int, int> buffs = new Dictionary<int, int>();

    /// <summary>
    /// Seeds every library buff with 0 so GetCount and AddCount work for those ids; any other id
    /// makes the dictionary indexer throw until a save adds it.
    /// </summary>
    public PlayerBuffsData()
    {
        foreach(BuffLibItem buff in BuffLibrary.instance.items)
        {
            buffs.Add(buff.id, 0);
        }
    }

    public int GetCount(int buffID)
    {
        return buffs[buffID];
    }

    /// <summary>
    /// A negative count can lower the total but not below zero; 2 plus -5 leaves 0.
    /// </summary>
    public void AddCount(int buffID, int count)
    {
        buffs[buffID] += count;

        if (buffs[buffID] < 0)
            buffs[buffID] = 0;
    }

    public List<int> GetAvailableBuff()
    {
        List<int> result = new List<int>();

        foreach(KeyValuePair<int, int> buff in buffs)
        {
            if(buff.Value > 0)
            {
                result.Add(buff.Key);
            }
        }

        return result;
    }

    /// <summary>
    /// Saved counts overwrite the seeded zeros, and ids not in the library are added as new
    /// entries.
    /// </summary>
    public void LoadFromSave(JToken source)
    {
        JObject target = JObject.Parse(source.ToString());

        foreach (KeyValuePair<string, JToken> buffPair in target)
        {
            int buffID = System.Convert.ToInt32(buffPair.Key);
            int buffCount = System.Convert.ToInt32(buffPair.Value);
            buffs[buffID] = buffCount;
        }
    }

    public JObject ToJson()
    {
        JObject target = new JObject();

        foreach (KeyValuePair<int, int> buffPair in buffs)
        {
            string buffID = buffPair.Key.ToString();
            string buffCount = buffPair.Value.ToString();
            target.Add(buffID, buffCount);
        }

        return target;
    }
}

public class PlayerLocationData
{
    public int lastLocation;
    public int lastTemplate;
    public int lastLine;

    Dictionary<int, int> locations = new Dictionary<int, int>();
    List<int> unlocked = new List<int>();

    public int GetTotalRecord()
    {
        int result = 0;
        foreach(int record in locations.Values)
        {
            result += record;
        }
        return result;
    }

    /// <summary>
    /// Returns true only when the stored record changes to a higher value. A new location stores
    /// any record but reports true only if it is above 0. An existing 3 given 3 returns false.
    /// </summary>
    public bool SetRecord(int locationId, int record)
    {
        if (locations.ContainsKey(locationId))
        {
            if (locations[locationId] < record)
            {
                locations[locationId] = record;
                return true;
            }
            return false;
        }
        else
        {
            locations[locationId] = record;
            return record > 0;
        }
    }

    public int GetUnlocked()
    {
        return unlocked.Count;
    }

    public int GetRecord(int id)
    {
        if (locations.ContainsKey(id))
            return locations[id];

        return 0;
    }

    public void Unlock(int id)
    {
        if (!unlocked.Contains(id))
        {
            unlocked.Add(id);
        }
    }

    public bool CheckUnlock(int id)
    {
        return unlocked.Contains(id);
    }

    /// <summary>
    /// Returns the highest location id that has a record or is unlocked, not a record value, and 0
    /// when both are empty.
    /// </summary>
    public int GetLastAvailable()
    {
        int maxRecord = 0;
        foreach(int locID in locations.Keys)
        {
            if(locID > maxRecord)
            {
                maxRecord = locID;
            }
        }

        int maxUnlocked = 0;
        foreach(int locID in unlocked)
        {
            if(locID > maxUnlocked)
            {
                maxUnlocked = locID;
            }
        }

        return Math.Max(maxRecord, maxUnlocked);
    }

    /// <summary>
    /// Expects a "records" object of id-to-record pairs and an "unlocks" array of ids. Unlocks are
    /// appended to the existing list as read.
    /// </summary>
    public void LoadFromSave(JToken source)
    {
        JObject target = JObject.Parse(source.ToString());

        foreach (KeyValuePair<string, JToken> recordPair in (JObject)target["records"])
        {
            int locationRecord = System.Convert.ToInt32(recordPair.Value);
            int locationID = System.Convert.ToInt32(recordPair.Key);
            locations[locationID] = locationRecord;
        }

        foreach (JToken unlockPair in (JArray)target["unlocks"])
        {
            unlocked.Add((int)unlockPair);
        }
    }

    /// <summary>
    /// Produces the same "records"/"unlocks" shape that LoadFromSave reads, with records written as
    /// strings.
    /// </summary>
    public JObject ToJson()
    {
        JObject records = new JObject();
        foreach (KeyValuePair<int, int> recordPair in locations)
        {
            string locationID = recordPair.Key.ToString();
            string locationRecord = recordPair.Value.ToString();
            records.Add(locationID, locationRecord);
        }

        JArray unlocks = new JArray();
        foreach (int unlockPair in unlocked)
        {
            unlocks.Add(unlockPair);
        }

        return new JObject
        {
            {"records", records},
            {"unlocks", unlocks}
        };
    }
}

/// <summary>
/// Filled by LevelStatistics and passed to QuestManager.ReportDistanceQuest; boostsDistance is
/// assigned there just before each report.
/// </summary>
public class DistanceInfo
{
    public float distance;
    public float withoutObstacleDistance;
    public float withoutCoinsDistance;
    public float withoutCabageDistance;
    public Dictionary<int, int> boostsDistance;
}
