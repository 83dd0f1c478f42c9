/*
 * Numbers platform actions with int constants, holds the matching entries, registers them in Init
 * and publishes the static instance. The three enums alias some of these constants, so an enum
 * member cast to int can be passed straight to GetItem.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlatformAction library.
/// </summary>

[System.Serializable]
public class PlatformActionLibrary : BaseLibrary
{
    public const int HAPPY_HOURS = 1;
    public const int NEW_DAILY_QUEST = 2;
    public const int HAS_QUESTS = 3;
    public const int COME_PLAY_1_DAY = 4;
    public const int COME_PLAY_3_DAY = 5;
    public const int COME_PLAY_5_DAY = 6;
    public const int GOT_ACHIEVEMENT = 7;
    public const int INVITE = 8;
    public const int OVERTAKE = 9;
    public const int OPEN_LOCATION = 10;
    public const int FIRST_PLACE = 11;
    public const int SHARE = 12;
    public const int NEW_RECORD = 13;
    public const int VK_INVITE = 14;
    [SerializeField]
    public List<PlatformActionLibItem> items = new List<PlatformActionLibItem>();

    public static PlatformActionLibrary instance { get; private set; }

    public override void Init()
    {
        Init(items);
        instance = this;
    }

    public PlatformActionLibItem GetItem(int id)
    {
        return (PlatformActionLibItem)base.GetBaseItem(id);
    }
}

public enum PlatformAction
{
    Invite = PlatformActionLibrary.INVITE
}

public enum PlatformActions
{
    /// <summary>
    /// Each member takes its constant's value; for example, RUN_RESULT is SHARE, 12, and
    /// CALL_FRIENDS_PESULT is INVITE, 8.
    /// </summary>
    RUN_RESULT = PlatformActionLibrary.SHARE,
    TAKE_FIRST_PLACE = PlatformActionLibrary.FIRST_PLACE,
    OVER_TAKE_FRIEND = PlatformActionLibrary.OVERTAKE,
    CHANGE_RECORD = PlatformActionLibrary.NEW_RECORD,
    CALL_FRIENDS_PESULT = PlatformActionLibrary.INVITE
}

public static class PlatformActionLib
{
    public enum AllMechActions
    {
        /// <summary>
        /// Same value as PlatformAction.Invite, 8, nested inside a static class.
        /// </summary>
        Invite = PlatformActionLibrary.INVITE
    }
}
