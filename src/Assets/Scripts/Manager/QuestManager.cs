/*
 * Keeps the player's quests: one level quest in currentLevelQuest and daily quests in
 * currentDailyQuests, which generation fills to at most three, all drawn at random from
 * QuestLibrary. Gameplay code reports events through the Report methods. Each of these selects
 * quests of one exact QuestData subtype, updates their value and passes any that reach the target
 * to CompleteQuest. CompleteQuest pays rewards only for non-daily quests, writes analytics and
 * achievements, and marks the quest complete. ToJson and LoadFromSave round-trip the daily list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Garmerel.UI;
using Utilities;
using UnityEngine;
using UnityEngine.UI;


public class QuestProperties
{
	public enum QuestObstacleType
	{
		Any,
		Destructable,
		Undestuctable,
		Moving
	}

	public enum ActionType
	{
		Destroy,
		Dodge,
		Kick,
		Jump
	}

	public enum CollectType
	{
        Boost,
		Coin,
		Cabbage
	}

    public int count;
    public bool isOneMileage;
    public bool coins;
    public bool withoutFail;
    public int boostID;
    public bool cabbage;
    public int eventCount;
    public ActionType action;
    public QuestObstacleType obstacleType;
    public CollectType item;
    public bool isSpecialEvent;
    public bool accumulate;
}

public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Library id that SetupTutorialQuest forces into the first daily slot, with
    /// metersForCompleteDailyQuest as its target.
    /// </summary>
    public const int tutorialDailyQuestID = 136;
    public const int metersForCompleteDailyQuest = 100;

	public static QuestManager instance;
    /// <summary>
    /// For each daily collect quest instance, the last cumulative count ReportCollectQuest saw, so
    /// each report adds only the growth since then. Clearing it makes the next report add counts in
    /// full.
    /// </summary>
    private Dictionary<QuestData, int> lastDailyCollectCounts = new Dictionary<QuestData, int>();
	public Sprite levelQuestIcon;
    public List<QuestData> currentDailyQuests = new List<QuestData>();
	public QuestData currentLevelQuest = new QuestData();
	public List<QuestIcon> icons = new List<QuestIcon>();

    /// <summary>
    /// Reward count forced onto the tutorial level quest, whose library id is tutorialQuestID.
    /// </summary>
    private int tutorialQuestDrop = 400;
    private int tutorialQuestID = 1;

    private void Awake()
    {
        instance = this;
    }


    public Sprite GetQuestIcon(string questType)
	{
        foreach (var icon in icons)
        {
            if (icon.questType == questType)
            {
                return icon.sprite;
            }
        }

        Debug.Log("Icon with quest type <" + questType + "> not exist.");

        return null;
    }

    public void ResetDailyCollectCounts()
    {
        lastDailyCollectCounts.Clear();
    }
    /// <summary>
    /// Runs only while fewer than three daily quests exist. On a new day of the year it adds one
    /// quest and records a login achievement. The day is saved in either case, so a second call on
    /// the same day adds nothing.
    /// </summary>
    public void CheckNewQuestForDay()
    {
        if (currentDailyQuests.Count < 3)
        {
            int daysNow = DateTime.Now.DayOfYear;

            if (daysNow != UserData.instance.lastEnterDay)
            {
                GenerateNewDailyQuest();
                AchievementsManager.instance.WriteAchievemetProgress("Single", "login", "none", string.Empty, 1);
            }
            UserData.instance.lastEnterDay = daysNow;
            UserData.instance.Save();
        }
    }

    /// <summary>
    /// Reads index 0, so at least one daily quest must exist or this throws. While the level
    /// tutorial is unfinished, the level quest becomes a distance quest from library id
    /// tutorialQuestID with a drop count of 400. The first daily quest is replaced unless it
    /// already has id 136 and target 100.
    /// </summary>
    public void SetupTutorialQuest()
    {
        if (!TutorialManager.Instance.levelTutorialIsComplete)
        {
            currentLevelQuest = new DistanceQuestData(QuestLibrary.instance.GetItem(tutorialQuestID));
            currentLevelQuest.bQuest.drop.count = tutorialQuestDrop;
        }

        //hack
        QuestData q = currentDailyQuests[0];
        if (q.bQuest.id != tutorialDailyQuestID || q.bQuest.value != metersForCompleteDailyQuest)
        {
            q = new DistanceQuestData(QuestLibrary.instance.GetItem(tutorialDailyQuestID));
            q.bQuest.value = metersForCompleteDailyQuest;
            currentDailyQuests[0] = q;
        }
    }

	public bool HasCompleteDailyQuest()
	{
		foreach (var quest in currentDailyQuests)
		{
			if (quest.isCompleted)
			{
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Does nothing once three daily quests exist. It draws GetRandomItem(true) items until one is
    /// not an ObstacleQuest or has a locationID no higher than the last available location,
    /// checking at most 50. If none passes, the last item drawn is used anyway.
    /// </summary>
    private void GenerateNewDailyQuest()
    {
        if (currentDailyQuests.Count < 3)
        {
            bool available = false;
            int  count     = 0;
            var libQuest = QuestLibrary.instance.GetRandomItem(true);
            
            while (!available && count < 50)
            {
                if (!(libQuest is ObstacleQuest))
                {
                    available = true;
                }
                else if ((libQuest as ObstacleQuest).locationID <= UserData.instance.locations.GetLastAvailable())
                {
                    available = true;
                }
                else
                {
                    libQuest = QuestLibrary.instance.GetRandomItem(true);
                }

                count++;
            }

            var quest = QuestData.CreateQuestData(libQuest);
            quest.startTimeStamp = Helpers.GetTimestamp();
            currentDailyQuests.Add(quest);
        }
    }

    /// <summary>
    /// Same draw and location check with GetRandomItem(false), but it always replaces the level
    /// quest.
    /// </summary>
    public void GenerateNewLevelQuest()
    {
        bool available = false;
        int  count     = 0;
        var libQuest = QuestLibrary.instance.GetRandomItem(false);
        
        while (!available && count < 50)
        {
            if (!(libQuest is ObstacleQuest))
            {
                available = true;
            }
            else if ((libQuest as ObstacleQuest).locationID <= UserData.instance.locations.GetLastAvailable())
            {
                available = true;
            }
            else
            {
                libQuest = QuestLibrary.instance.GetRandomItem(false);
            }

            count++;
        }

        var quest = QuestData.CreateQuestData(libQuest);
        quest.startTimeStamp = Helpers.GetTimestamp();
        currentLevelQuest    = quest;
    }

    /// <summary>
    /// Regenerates as many daily quests as existed, discarding progress. Because generation stops
    /// at three, a longer list comes back with three.
    /// </summary>
    public void ChangeQuests()
	{
		var currentCount = currentDailyQuests.Count;
		currentDailyQuests.Clear();

		for (int i = 0; i < currentCount; i++)
		{
			GenerateNewDailyQuest();
		}
	}

    public void ResetLevelQuestIcon()
    {
        levelQuestIcon = null;
    }

    /// <summary>
    /// Only daily quests are written; value here is the target and progressValue the progress.
    /// </summary>
    public JArray ToJson()
    {
        var jsonArray = new JArray();
        
        foreach (var quest in currentDailyQuests)
        {
            var jsonQuest = new JObject();
            jsonQuest.Add("id", quest.bQuest.id);
            jsonQuest.Add("progressValue", quest.value);
            jsonQuest.Add("value", quest.bQuest.value);
            jsonQuest.Add("isCompleted", quest.isCompleted);
            jsonQuest.Add("startTimeStamp", quest.startTimeStamp);
            jsonArray.Add(jsonQuest);
        }
    
        return jsonArray;
    }

    /// <summary>
    /// Rebuilds quests through their library ids. The saved value key is not read, so the target
    /// comes from the library item again; a target set by SetupTutorialQuest is not restored.
    /// </summary>
    public void LoadFromSave(JToken data)
    {
        var questsResult = new List<QuestData>();
        
        foreach (var quest in data)
        {
            QuestData questData = null;
            var libAnyQuest = QuestLibrary.instance.GetItem ((int) quest["id"]);
            questData = QuestData.CreateQuestData (libAnyQuest);

            questData.value = (int) quest["progressValue"];
            questData.isCompleted = (bool) quest["isCompleted"];
            questData.startTimeStamp = (int) quest["startTimeStamp"];
            questsResult.Add(questData);
        }
        
        currentDailyQuests = questsResult;
    }

    /// <summary>
    /// Adds exactly 1, whatever count the dictionary holds, to the level quest and to each daily
    /// obstacle quest whose key is present, completing those that reach the target.
    /// </summary>
    public void ReportObstacleQuest(Dictionary<string, int> dictionary)
    {
        string key = string.Empty;
        ObstacleQuestData quest = GetLevelQuest(typeof(ObstacleQuestData)) as ObstacleQuestData;
        
        if (quest != null)
        {
            key = quest.quest.key;
        }
        
        if (dictionary.ContainsKey(key))
        {
            quest.value = quest.value + 1;

            if (quest.value >= quest.quest.value)
            {
                CompleteQuest(currentLevelQuest);
            }
        }
        
        var quests = GetQuests(typeof(ObstacleQuestData));

        foreach (ObstacleQuestData q in quests)
        {
            key = q.quest.key;

            if (dictionary.ContainsKey(key))
            {
                q.value = q.value + 1;

                if (q.value >= q.quest.value)
                {
                    CompleteQuest(q);
                }
            }
        }
    }
    
    /// <summary>
    /// An unfinished level distance quest takes its value from the first matching flag. withoutFail
    /// uses withoutObstacleDistance, and a non-zero boostID adds that boost's distance. cabbage
    /// false uses withoutCabageDistance, coins false uses withoutCoinsDistance, and otherwise the
    /// full distance is used. Only the boost case adds; the others overwrite.
    /// </summary>
    public void ReportDistanceQuest(DistanceInfo distanceInfo, bool needAddDaily = true)
    {
        var quests = GetQuests(typeof(DistanceQuestData));
	    
        var quest = GetLevelQuest(typeof(DistanceQuestData)) as DistanceQuestData;
        if(quest != null && !quest.isCompleted)
        {
            if (quest.quest.withoutFail)
            {
                currentLevelQuest.value = (int) distanceInfo.withoutObstacleDistance;
            }
            else if (quest.quest.boostID != 0)
            {
                if (distanceInfo.boostsDistance.ContainsKey(quest.quest.boostID))
                {
                    currentLevelQuest.value += distanceInfo.boostsDistance[quest.quest.boostID];
                }
            }
            else if (!quest.quest.cabbage)
            {
                currentLevelQuest.value = (int) distanceInfo.withoutCabageDistance;
            }
            else if (!quest.quest.coins)
            {
                currentLevelQuest.value = (int) distanceInfo.withoutCoinsDistance;
            }
            else
            {
                currentLevelQuest.value = (int) distanceInfo.distance;
            }
            
            if (currentLevelQuest.value >= quest.quest.value)
            {
                CompleteQuest(currentLevelQuest);
            }
        }

        // Daily distance quests do not read the run's distances: boost quests add their boost's
        // distance, and the others add a fixed 5 per call, so a target of 100 needs 20 calls.
        if (needAddDaily)
        {
            foreach (DistanceQuestData q in quests)
            {
                if (q.quest.boostID != 0)
                {
                    if (distanceInfo.boostsDistance.ContainsKey(q.quest.boostID))
                    {
                        q.value += distanceInfo.boostsDistance[q.quest.boostID];
                        // Zeroed after use, so a second daily quest with the same boostID gets
                        // nothing from this report. The level quest already read the value above.
                        distanceInfo.boostsDistance[q.quest.boostID] = 0;
                    }
                }
                else
                {
                    q.value += 5;
                }

                if (q.value >= q.quest.value)
                {
                    CompleteQuest(q);
                }
            }
        }
	}

    /// <summary>
    /// A single matching report completes the quest; there is no count.
    /// </summary>
    public void ReportShopQuest(ShopQuest.ShopActionType action, ShopQuest.ItemType item)
	{
        var quests = GetQuests(typeof(ShopQuestData));
        foreach (ShopQuestData q in quests)
        {
            if (q.quest.action == action && q.quest.item == item)
            {
                CompleteQuest(q);
            }
        }
    }

	/// <summary>
	/// Only quests whose accumulate flag equals isAccumulate gain count; the others skip the
	/// completion check.
	/// </summary>
	public void ReportAccumulateQuest(bool isAccumulate, int count)
	{
        var quests = GetQuests(typeof(AccumulateQuestData));
        foreach (AccumulateQuestData q in quests)
        {
            if (q.quest.accumulate == isAccumulate)
            {
                q.value += count;
            }
            else
            {
                continue;
            }

            if (q.quest.accumulate == isAccumulate && q.value >= q.quest.value)
            {
                CompleteQuest(q);
            }
        }
    }
	
	/// <summary>
	/// The level quest compares this single count to its target without storing it, while daily
	/// quests add it to a running value. Example: with target 3, reports of 2 and 2 complete a
	/// daily quest on the second report but never the level quest.
	/// </summary>
	public void ReportRessurectQuest(int count)
	{
		var quests = GetQuests(typeof(RessurectQuestData));

	    var quest = GetLevelQuest(typeof(RessurectQuestData)) as RessurectQuestData;
	    if (quest != null && count >= quest.quest.value)
	    {
	        CompleteQuest(currentLevelQuest);
	    }

        foreach (RessurectQuestData q in quests)
        {
            q.value = q.value + count;

            if (q.value >= q.quest.value)
            {
                CompleteQuest(q);
            }
        }
    }

    /// <summary>
    /// A quest's key is its item string, with boostID appended when the item is boost, so boost
    /// with id 3 looks up boost3.
    /// </summary>
    public void ReportCollectQuest(Dictionary<string, int> dictionary)
    {
        var quests = GetQuests(typeof(CollectQuestData));

        CollectQuestData levelQuestData = GetLevelQuest(typeof(CollectQuestData)) as CollectQuestData;
        string key = string.Empty;
        if (levelQuestData != null)
        {
            key = key + levelQuestData.quest.item;

            if (levelQuestData.quest.item == "boost")
            {
                key += levelQuestData.quest.boostID.ToString();
            }

            if (dictionary.ContainsKey(key))
            {
                levelQuestData.value = dictionary[key];
                if (levelQuestData.value >= levelQuestData.quest.value)
                {
                    CompleteQuest(currentLevelQuest);
                }
            }
        }

        foreach (CollectQuestData q in quests)
        {
            string k = q.quest.item;

            if (q.quest.item == "boost")
            {
                k += q.quest.boostID.ToString();
            }

            if (dictionary.ContainsKey(k))
            {
                // Adds only the growth since this quest's last report: counts of 5 then 8 add 5
                // and then 3. TryGetValue leaves lastCount at 0 for a quest not seen yet.
                int lastCount;
                lastDailyCollectCounts.TryGetValue(q, out lastCount);
                q.value += dictionary[k];
                q.value -= lastCount;
                lastDailyCollectCounts[q] = dictionary[k];
            }

            // This check runs even when the key is absent, so a quest already at its target
            // completes on any collect report.
            if (q.value >= q.quest.value)
            {
                CompleteQuest(q);
            }
        }
    }

    public void ReportFailQuest(string obstacleType)
    {
        var quests = GetQuests(typeof(FailQuestData));
        var quest = GetLevelQuest(typeof(FailQuestData)) as FailQuestData;

        if (quest != null && quest.quest.obstacleType == obstacleType)
        {
            CompleteQuest(currentLevelQuest);
        }
        
        foreach (FailQuestData q in quests)
        {
            if (q.quest.obstacleType == obstacleType)
            {
                CompleteQuest(q);
            }
        }
    }

    /// <summary>
    /// Only daily quests are checked; the level quest is not, even if it is of this type.
    /// </summary>
    public void ReportFriendQuest(FriendQuest.FriendAction action)
    {
        var quests = GetQuests(typeof(FriendQuestData));
        
        foreach (FriendQuestData q in quests)
        {
            if (q.quest.action == action)
            {
                CompleteQuest(q);
            }
        }
    }

    public void ReportLocationQuest(int locationID)
    {
        var quests = GetQuests(typeof(LocationQuestData));
        
        foreach (LocationQuestData q in quests)
        {
            if (q.quest.locationID == locationID)
            {
                CompleteQuest(q);
            }
        }
    }

	private T GetLevelQuest<T>()
	{
		T result = default(T);

		if (currentLevelQuest is T)
		{
			result = (T) Convert.ChangeType(currentLevelQuest, typeof(T));
		}

		return result;
	}

	/// <summary>
	/// Exact runtime type only, so a subclass does not match; null means the level quest is of
	/// another type.
	/// </summary>
	private QuestData GetLevelQuest(Type type)
	{
		QuestData result = null;

        if (currentLevelQuest.GetType() == type)
        {
            result = currentLevelQuest;
        }

		return result;
	}

	private List<T> GetQuests<T>()
	{
		var result = new List<T>();
        foreach (QuestData quest in currentDailyQuests)
        {
            if (quest is T)
            {
                result.Add((T) Convert.ChangeType(quest, typeof(T)));
            }
        }

		return result;
	}

	private List<QuestData> GetQuests(Type type)
	{
		var result = new List<QuestData>();
        foreach (QuestData quest in currentDailyQuests)
        {
            if (quest.GetType() == type)
            {
                result.Add(quest);
            }
        }

        return result;
	}
    
    
    /// <summary>
    /// Runs on every CompleteQuest call, even for quests already done. While the tutorial is
    /// unfinished and the rocket is not upgraded, it stores the passed distance as the level record
    /// and opens the main menu after 0.6.
    /// </summary>
    private void TutorialCheck()
    {
        if (!TutorialManager.Instance.TutorialIsComplete && !TutorialManager.Instance.isRocketUpgraded)
        {
            UserData.instance.locations.SetRecord(LevelController.id, (int)Player.Contollers.character.passDistance);
            this.Invoke(0.6f, () => SceneManager.instance.ShowMainMenu(null));
        }
    }

    /// <summary>
    /// Rewards and logs run only on a quest's first completion. isCompleted is set afterwards in
    /// every case, so repeated reports pay nothing again.
    /// </summary>
    private void CompleteQuest(QuestData questData)
    {
        TutorialCheck();
        
        if (!questData.isCompleted)
        {
            //Выдаем награду только за испытание
            if (!questData.bQuest.isDailyQuest)
            {
                PopupDelegate.instance.ShowPopup(PopupDelegate.PopupType.QuestComplete);

                UserData.instance.money.AddCount(questData.bQuest.drop.currency, questData.bQuest.drop.count);

                AchievementsManager.instance.WriteAchievemetProgress("Quests", "collect", "level", string.Empty, questData.bQuest.drop.count);
            }

            // Elapsed time since the quest's start stamp is logged; quests loaded from a save keep
            // their saved stamp.
            var time = Helpers.GetTimestamp() - questData.startTimeStamp;
            PFLogManager.Instance.AddQuests(questData.bQuest.isDailyQuest ? PFLogManager.QUEST_TYPE.DAILY : PFLogManager.QUEST_TYPE.LEVEL, questData.bQuest.id, 
                time, questData.bQuest.drop.count);

            AchievementsManager.instance.WriteAchievemetProgress("Quests", "perform", questData.bQuest.isDailyQuest ? "daily" : "level", string.Empty, 1);
        }

		questData.isCompleted = true;
	}
}
