/*
 * Holds a serialized list of bank items, registers itself as the static instance on Init, and
 * answers lookups by id, by identifier string or by currency code. The filtered lists for currency
 * 1 and 2 are rebuilt and sorted by ascending amount on each call. The identifier properties are
 * derived from those lists, so every property read allocates new lists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bank library.
/// </summary>

[System.Serializable]
public class BankLibrary : BaseLibrary
{
    [SerializeField]
    public List<BankLibItem> items = new List<BankLibItem>();

    public static BankLibrary instance { get; private set; }

    /// <summary>
    /// instance refers to the last library whose Init ran, and it stays null until Init runs.
    /// </summary>
    public override void Init()
    {
        Init<BankLibItem>(items);
        instance = this;
    }

	public BankLibItem GetItem(int id)
	{
        return (BankLibItem)base.GetBaseItem(id);
	}

    /// <summary>
    /// A linear scan returns the first item whose identifier matches exactly, or null when none
    /// does.
    /// </summary>
    public BankLibItem GetByIdentifier(string identifier)
    {
        foreach (BankLibItem item in items)
        {
            if (item.identifier == identifier)
            {
                return item;
            }
        }
        return null;
    }

    public List<BankLibItem> GetCurrancyCoins()
    {
        List<BankLibItem> result = new List<BankLibItem>();
        foreach (BankLibItem item in items)
        {
            if (item.currency == 1)
            {
                result.Add(item);
            }
        }
        // Sorts by ascending amount, so amounts 100, 10, 50 become 10, 50, 100. List.Sort is
        // unstable, so items with equal amounts may come out in any order.
        result.Sort(delegate (BankLibItem a, BankLibItem b) {
			return a.amount - b.amount;
		});
        return result;
    }

    public List<BankLibItem> GetCurrancyBucks()
    {
        List<BankLibItem> result = new List<BankLibItem>();
        foreach (BankLibItem item in items)
        {
            if (item.currency == 2)
            {
                result.Add(item);
            }
        }
        result.Sort(delegate (BankLibItem a, BankLibItem b)
        {
            return a.amount - b.amount;
        });
        return result;
    }

    public List<string> coinsIdentifiers
    {
        get
        {
            List<string> identifiers = new List<string>();
            foreach (BankLibItem item in GetCurrancyCoins())
            {
                identifiers.Add(item.identifier);
            }
            return identifiers;
        }
    }

    public List<string> bucksIdentifiers
    {
        get
        {
            List<string> identifiers = new List<string>();
            foreach (BankLibItem item in GetCurrancyBucks())
            {
                identifiers.Add(item.identifier);
            }
            return identifiers;
        }
    }

    /// <summary>
    /// Unlike the currency lists, this keeps the items' stored order with no filtering or sorting.
    /// </summary>
    public List<string> identifiers
    {
        get
        {
            List<string> identifiers = new List<string>();
            foreach(BankLibItem item in items)
            {
                identifiers.Add(item.identifier);
            }
            return identifiers;
        }
    }
}
