/*
 * Keeps quests in nine lists, one per quest type. Init hands each list to the library base before
 * setting the instance, and GetItem and GetRandomItem then read from that base for all types
 * alike.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Quest library.
/// </summary>

[System.Serializable]
public class QuestLibrary : BaseLibrary
{
    public static QuestLibrary instance;

    [SerializeField]
    public List<DistanceQuest> distanceQuests = new List<DistanceQuest>();

    [SerializeField]
    public List<LocationQuest> locationQuests = new List<LocationQuest>();

    [SerializeField]
    public List<CollectQuest> collectQuests = new List<CollectQuest>();

    [SerializeField]
    public List<ObstacleQuest> obstacleQuests = new List<ObstacleQuest>();

    [SerializeField]
    public List<FailQuest> failQuests = new List<FailQuest>();

    [SerializeField]
    public List<ShopQuest> shopQuests = new List<ShopQuest>();

    [SerializeField]
    public List<RessurectQuest> ressurectQuests = new List<RessurectQuest>();

    [SerializeField]
    public List<AccumulateQuest> accumulateQuests = new List<AccumulateQuest>();

    [SerializeField]
    public List<FriendQuest> friendQuests = new List<FriendQuest>();


    public override void Init()
    {
        Init(distanceQuests);
        Init(locationQuests);
        Init(collectQuests);
        Init(obstacleQuests);
        Init(failQuests);
        Init(shopQuests);
        Init(ressurectQuests);
        Init(accumulateQuests);
        Init(friendQuests);

        instance = this;
    }

    public QuestLibItem GetItem(int id)
    {
        return (QuestLibItem)base.GetBaseItem(id);
    }

    public QuestLibItem GetRandomItem(bool needDaily)
    {
        List<QuestLibItem> questList = new List<QuestLibItem>();
        // Filters the base dictionary by the daily flag; an entry that is not a QuestLibItem makes
        // the as cast yield null, and the property access then throws.
        foreach (BaseLibItem item in itemsDict.Values)
        {
            if ((item as QuestLibItem).isDailyQuest == needDaily)
            {
                questList.Add(item as QuestLibItem);
            }
        }
        // Random.Range with ints excludes the upper bound, so with 4 matches the index is 0 to 3;
        // with no matches it returns 0 and indexing the empty list throws.
        return questList[Random.Range(0, questList.Count)];
    }

}
