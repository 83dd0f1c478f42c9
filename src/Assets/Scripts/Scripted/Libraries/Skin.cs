/*
 * Holds skin entries, registers them with the library base in Init, then publishes the static
 * instance; GetItem casts the base lookup by id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skin library.
/// </summary>

[System.Serializable]
public class SkinLibrary : BaseLibrary
{
    [SerializeField]
    public List<SkinLibItem> items = new List<SkinLibItem>();

    public static SkinLibrary instance { get; private set; }

    public override void Init()
    {
        Init(items);
        instance = this;
    }

    public SkinLibItem GetItem(int id)
	{
        return (SkinLibItem)base.GetBaseItem(id);
	}
}
