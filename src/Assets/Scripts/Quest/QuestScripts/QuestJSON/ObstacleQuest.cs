/*
 * Extends QuestLibItem with action and obstacleType strings, location and obstacle IDs, a
 * special-event flag and a string key.
 */
using UnityEngine;
using System;

[Serializable]
public class ObstacleQuest : QuestLibItem
{
    [SerializeField]
    public string action;
    [SerializeField]
    public string obstacleType;
    [SerializeField]
    public int locationID;
    [SerializeField]
    public int obstacleID;
    [SerializeField]
    public bool isSpecialEvent;
    [SerializeField]
    public string key;
}
