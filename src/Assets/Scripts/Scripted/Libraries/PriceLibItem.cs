using UnityEngine;

/// <summary>
/// Price lib item.
/// </summary>

[System.Serializable]
public class PriceLibItem : BaseLibItem
{

    /// <summary>
    /// Name of price
    /// </summary>
    [SerializeField]
    public string name;
}
