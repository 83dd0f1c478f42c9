/*
 * Extends QuestLibItem with a serializable accumulate flag and integer count.
 */
using System;
using UnityEngine;

[Serializable]
public class AccumulateQuest : QuestLibItem
{
    [SerializeField]
    public bool accumulate;
    [SerializeField]
    public int count;
}
