/*
 * Extends QuestLibItem with one serializable integer field, locationID.
 */
using UnityEngine;
using System;

[Serializable]
public class LocationQuest : QuestLibItem
{
    [SerializeField]
    public int locationID;
}
