using UnityEngine;

/// <summary>
/// Buff lib item.
/// </summary>

[System.Serializable]
public class BuffLibItem : BaseLibItem 
{
	[SerializeField]
	public string efficiency;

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
    public int discountFrom;

    [SerializeField]
    public int discountTo;    
    
    [SerializeField]
    public int fakePrice;
    
    [SerializeField]
    public string pictureUrl;

	public string GetPictureUrl()
	{
		return Controls.instance.Url + this.pictureUrl;
    }
}
