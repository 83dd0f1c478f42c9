/*
 * Holds price entries that are looked up by name. Init only publishes the static instance and
 * skips the base registration, so GetItem scans the list for the first matching name and returns
 * null when there is none.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Price Library.
/// </summary>

[System.Serializable]
public class PriceLibrary : BaseLibrary
{
    [SerializeField]
    public List<PriceLibItem> items = new List<PriceLibItem>();

    public static string[] CURRENCY = new string[] { "currency1", "currency2" };

    public static PriceLibrary instance { get; private set; }

    public override void Init()
	{
        instance = this;
	}

    public PriceLibItem GetItem(string name)
    {
        return items.Find(i => i.name == name);
    }
}

public enum Currency
{
    Coins,
    Moneys
}
