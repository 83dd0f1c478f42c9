/*
 * Holds a quest definition together with its progress counter, completion flag and start
 * timestamp. CreateQuestData maps a definition to the matching subclass. That subclass's
 * constructor keeps the definition both in a typed quest field and in the shared base field
 * bQuest, so callers can reach it either way.
 */
using UnityEngine;
using System;

[Serializable]
public class QuestData
{

    public QuestLibItem bQuest;

    public int value;

    public bool isCompleted;

    public int startTimeStamp;

    /// <summary>
    /// Clears only the progress counter; isCompleted and startTimeStamp keep their values, so
    /// restarting a quest may also need those reset.
    /// </summary>
    public void ResetQuestProgress()
    {
        value = 0;
    }

    public static QuestData CreateQuestData(QuestLibItem quest)
    {
        // ToString gives the namespace-qualified runtime type name, which for these
        // global-namespace classes is the bare class name. A subclass of a listed type, or any
        // unlisted type, falls to default and yields null, and a null quest throws here.
        switch (quest.GetType().ToString())
        {
            case "DistanceQuest": return new DistanceQuestData(quest);
            case "AccumulateQuest": return new AccumulateQuestData(quest);
            case "LocationQuest": return new LocationQuestData(quest);
            case "CollectQuest": return new CollectQuestData(quest);
            case "FailQuest": return new FailQuestData(quest);
            case "ObstacleQuest": return new ObstacleQuestData(quest);
            case "ShopQuest": return new ShopQuestData(quest);
            case "RessurectQuest": return new RessurectQuestData(quest);
            case "FriendQuest": return new FriendQuestData(quest);
            default: return null;
        }
    }
}

public class DistanceQuestData : QuestData
{
    public DistanceQuest quest;
    public DistanceQuestData(QuestLibItem quest)
    {
        // The as cast gives null for a non-matching type, leaving both quest and bQuest null; the
        // factory calls each constructor only for its exact type, and every subclass below follows
        // this pattern.
        this.quest = quest as DistanceQuest;
        bQuest = this.quest;
    }
}
public class ObstacleQuestData : QuestData
{
    public ObstacleQuest quest;
    public ObstacleQuestData(QuestLibItem quest)
    {
        this.quest = quest as ObstacleQuest;
        bQuest = this.quest;
    }
}

public class ShopQuestData : QuestData
{
    public ShopQuest quest;
    public ShopQuestData(QuestLibItem quest)
    {
        this.quest = quest as ShopQuest;
        bQuest = this.quest;
    }
}
public class CollectQuestData : QuestData
{
    public CollectQuest quest;
    public CollectQuestData(QuestLibItem quest)
    {
        this.quest = quest as CollectQuest;
        bQuest = this.quest;
    }
}
public class RessurectQuestData : QuestData
{
    public RessurectQuest quest;
    public RessurectQuestData(QuestLibItem quest)
    {
        this.quest = quest as RessurectQuest;
        bQuest = this.quest;
    }
}
public class AccumulateQuestData : QuestData
{
    public AccumulateQuest quest;
    public AccumulateQuestData(QuestLibItem quest)
    {
        this.quest = quest as AccumulateQuest;
        bQuest = this.quest;
    }
}
public class FailQuestData : QuestData
{
    public FailQuest quest;
    public FailQuestData(QuestLibItem quest)
    {
        this.quest = quest as FailQuest;
        bQuest = this.quest;
    }
}
public class FriendQuestData : QuestData
{
    public FriendQuest quest;
    public FriendQuestData(QuestLibItem quest)
    {
        this.quest = quest as FriendQuest;
        bQuest = this.quest;
    }
}
public class LocationQuestData : QuestData
{
    public LocationQuest quest;
    public LocationQuestData(QuestLibItem quest)
    {
        this.quest = quest as LocationQuest;
        bQuest = this.quest;
    }
}
