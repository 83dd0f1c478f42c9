/*
 * Bank entry data: the bank library filters entries on currency, sorts them by amount and matches
 * them on identifier.
 */
using UnityEngine;

/// <summary>
/// Bank lib item.
/// </summary>

[System.Serializable]
public class BankLibItem : BaseLibItem
{
    [SerializeField]
    public int currency;

    [SerializeField]
    public int amount;

    [SerializeField]
    public float price;

    [SerializeField]
    public string type;

    [SerializeField]
    public string identifier;
}
