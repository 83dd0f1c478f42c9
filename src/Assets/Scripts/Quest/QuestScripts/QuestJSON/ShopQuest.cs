/*
 * Extends QuestLibItem with two serializable enums: an action (buy or improve) and an item type
 * (boost, coins, skin or buff).
 */
using System;

[Serializable]
public class ShopQuest : QuestLibItem
{
    public enum ShopActionType { buy, improve }
    public enum ItemType { boost, coins, skin, buff }

    [UnityEngine.SerializeField]
    public ShopActionType action;
    [UnityEngine.SerializeField]
    public ItemType item;
}
