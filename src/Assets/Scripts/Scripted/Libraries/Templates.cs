/*
 * Holds template entries, registers them in Init, publishes the static instance, then fills each
 * entry's reversed grids, so those grids exist only after Init.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Templates library.
/// </summary>

[System.Serializable]
public class TemplateLibrary : BaseLibrary
{
    [SerializeField]
    public List<TemplateLibItem> items = new List<TemplateLibItem>();

    public static TemplateLibrary instance { get; private set; }

    public override void Init()
	{
        Init(items);
        instance = this;

        foreach (TemplateLibItem item in items)
        {
            item.ReverseTemplate();
        }
	}

	public TemplateLibItem GetItem(int id)
	{
        return (TemplateLibItem)base.GetBaseItem(id);
	}
}
