/*
 * Extends QuestLibItem with one serializable integer field, count.
 */
using UnityEngine;
using System;

[Serializable]
public class RessurectQuest : QuestLibItem
{
    [SerializeField]
    public int count;
}
