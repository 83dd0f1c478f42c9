/*
 * Extends QuestLibItem with a single serializable string field, item.
 */
using UnityEngine;
using System;

[Serializable]
public class CollectQuest : QuestLibItem
{
    [SerializeField]
    public string item;
}
