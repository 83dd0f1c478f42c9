/*
 * Extends QuestLibItem with an obstacle type held as a string.
 */
using System;

[Serializable]
public class FailQuest : QuestLibItem
{   
    [UnityEngine.SerializeField]
    public string obstacleType;   
}
