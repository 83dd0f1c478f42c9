/*
 * Holds location entries, registers them with the library base in Init, then publishes the static
 * instance; GetItem casts the base lookup by id to a location entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Location library.
/// </summary>

[System.Serializable]
public class LocationLibrary : BaseLibrary
{
    [SerializeField]
    public List<LocationLibItem> items = new List<LocationLibItem>();

    public static LocationLibrary instance { get; private set; }

    public override void Init()
    {
        Init(items);
        instance = this;
    }

    public LocationLibItem GetItem(int id)
	{
        return (LocationLibItem)base.GetBaseItem(id);
	}
}
