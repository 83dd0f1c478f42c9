/*
 * Describes one boost with discount bounds, description, real and fake prices, a relative picture
 * path and per-level efficiency entries. A picture address is built only after Controls.Init has
 * run, and a level is resolved by scanning the efficiencies array.
 */
using UnityEngine;

/// <summary>
/// Boost lib item.
/// </summary>

[System.Serializable]
public class BoostLibItem : BaseLibItem 
{
    [SerializeField]
    public int discountFrom;

    [SerializeField]
    public int discountTo;

    /// <summary>
    /// Text description of item
    /// </summary>
    [SerializeField]
    public string description;

    /// <summary>
    /// Fakt price of item
    /// </summary>
    [SerializeField]
    public Price price;

    [SerializeField]
    public int fakePrice;    
    
    [SerializeField]
    public string pictureUrl;

	[SerializeField]
	public BoostEfficiency[] efficiencies;

    public string GetPictureUrl()
    {
        return Controls.instance.Url + this.pictureUrl;
    }

    public BoostEfficiency GetEfficiency(int boostLevel)
    {
        // Returns the first entry whose level matches, or null when none does; for example, levels
        // 1, 2 and 3 with boostLevel 4 give null.
        foreach (BoostEfficiency bef in efficiencies)
        {
            if (bef.level == boostLevel)
            {
                return bef;
            }
        }
        return null;
    }
}

[System.Serializable]
public class BoostEfficiency
{
	[SerializeField]
	public int level;

	[SerializeField]
	public float efficiency;

	[SerializeField]
	public int price;
}
