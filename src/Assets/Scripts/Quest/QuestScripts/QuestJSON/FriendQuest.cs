/*
 * Extends QuestLibItem with an action chosen from three FriendAction values.
 */
using System;

[Serializable]
public class FriendQuest : QuestLibItem
{
    public enum FriendAction { invite, toTop, overtake }

    [UnityEngine.SerializeField]
    public FriendAction action;
}
