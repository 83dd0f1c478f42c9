/*
 * Loads achievement entries into the library base and groups each entry's condition under its
 * toString key. Lookups by condition scan the item list and compare by object identity, since
 * AchievementCondition defines no equality of its own. Init must run first: it sets the static
 * instance and fills the grouping dictionary, which Unity does not serialize and so starts empty
 * on each load.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achivement library.
/// </summary>
[System.Serializable]
public class AchievementsLibrary : BaseLibrary
{
    [SerializeField]
    public List<AchievementLibItem> items = new List<AchievementLibItem>();

    public static AchievementsLibrary instance { get; private set; }

    public override void Init()
    {
        instance = this;

        Init(items);
        foreach (AchievementLibItem item in items)
        {
            List<AchievementCondition> conditionList;
            // Entries that share one toString value land in the same list, so a key k used by two
            // items yields one list holding both conditions in item order.
            bool fieldIsCreated = conditions.TryGetValue(item.achievementCondition.toString, out conditionList);
            if (!fieldIsCreated)
            {
                conditionList = new List<AchievementCondition>();
            }
            conditionList.Add(item.achievementCondition);
            // Only a freshly made list is added, because an existing one is already held by the
            // dictionary and calling Add with its key again would throw.
            if (!fieldIsCreated)
            {
                conditions.Add(item.achievementCondition.toString, conditionList);
            }
        }
    }

    public AchievementLibItem GetItem(int id)
    {
        return (AchievementLibItem)base.GetBaseItem(id);
    }

    public string GetGoogleIdByCondition(AchievementCondition condition)
    {
        foreach (var achieve in items)
        {
            // This is a reference comparison, so a copy with equal fields does not match; pass a
            // condition taken from this library, for example one from
            // GetAchievementsByConditionKey.
            if (achieve.achievementCondition == condition)
            {
                return achieve.googleAchievemetID;
            }
        }
        Debug.LogError("Condition Not Found");
        return null;
    }

    public AchievementLibItem GetByCondition(AchievementCondition condition)
    {
        foreach (var achieve in items)
        {
            if (achieve.achievementCondition == condition)
            {
                return achieve;
            }
        }
        Debug.LogError("Condition Not Found");
        return null;
    }
    private Dictionary<string, List<AchievementCondition>> conditions= new Dictionary<string, List<AchievementCondition>>();

    public List<AchievementCondition> GetAchievementsByConditionKey(string keyCondition)
    {
        List<AchievementCondition> conditionList;
        // A missing key gives a new empty list that is not stored, while a found key gives the
        // stored list itself, so edits to it change the grouping.
        bool fieldIsCreated = conditions.TryGetValue(keyCondition, out conditionList);
        if (!fieldIsCreated)
        {
            conditionList = new List<AchievementCondition>();
        }
        return conditionList;
    }
}

[System.Serializable]
public class AchievementLibItem : BaseLibItem
{
    [SerializeField]
    public AchievementCondition achievementCondition;

    [SerializeField]
    public string googleAchievemetID;
}

[System.Serializable]
public class AchievementCondition
{
    public string type;
    public string mainModifier;
    public string optionalModifier;
    public string targetInfo;
    public string toString;
    public int needCount;
}
