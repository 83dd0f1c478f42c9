/*
 * Holds global template entries, registers them in Init, publishes the static instance, then
 * rebuilds each entry's grids with ReverseTemplate; a later change to a template's lists needs
 * another ReverseTemplate call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GlobalTemplate library.
/// </summary>
[System.Serializable]
public class GTemplateLibrary : BaseLibrary
{
    [SerializeField]
    public List<GTemplateLibItem> items = new List<GTemplateLibItem>();

    public static GTemplateLibrary instance { get; private set; }

    public override void Init()
    {
        Init(items);
        instance = this;

        foreach (GTemplateLibItem item in items)
        {
            item.ReverseTemplate();
        }
    }

    public GTemplateLibItem GetItem(int id)
    {
        return (GTemplateLibItem)base.GetBaseItem(id);
    }
}
