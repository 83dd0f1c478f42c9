/*
 * Keeps library items in a dictionary keyed by id. Subclasses fill it from a list through Init<T>
 * and look items up by id, getting null for unknown ids.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public abstract class BaseLibrary
{
    protected Dictionary<int, BaseLibItem> itemsDict = new Dictionary<int, BaseLibItem>();

    public abstract void Init();

    protected void Init<T>(List<T> itemsList)
    {
        foreach (var item in itemsList)
        {
            var baseItem = item as BaseLibItem;
            // Dictionary.Add throws if two items share an id.
            itemsDict.Add(baseItem.id, baseItem);
        }
    }

    protected BaseLibItem GetBaseItem(int id)
    {
        if (itemsDict.ContainsKey(id))
        {
            return itemsDict[id];
        }

        return null;
    }
}
