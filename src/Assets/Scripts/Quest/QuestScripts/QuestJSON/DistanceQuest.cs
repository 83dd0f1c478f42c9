/*
 * Extends QuestLibItem with one serializable flag, isSpecialEvent.
 */
using System;

[Serializable]
public class DistanceQuest : QuestLibItem
{
    [UnityEngine.SerializeField]
    public bool isSpecialEvent;
}
