/*
 * Describes one skin: its text, buff values, real and fake prices, a relative picture path and
 * bundle data.
 */
using UnityEngine;

/// <summary>
/// Skin lib item.
/// </summary>

[System.Serializable]
public class SkinLibItem : BaseLibItem
{
    [SerializeField]
    public string description;

    [SerializeField]
    public string efficiency;

    [SerializeField]
    public int buffPower;

    [SerializeField]
    public int fillBarAmount;

    [SerializeField]
    public int fakePrice;

    /// <summary>
    /// Fakt price of item
    /// </summary>
    [SerializeField]
    public Price price;

    [SerializeField]
    public string pictureUrl;

	[SerializeField]
	public BundleData bundle;

	/// <summary>
	/// Prefixes the build-dependent base address from Controls, so Controls.Init must have run
	/// first.
	/// </summary>
	public string GetPictureUrl()
	{
		return Controls.instance.Url + this.pictureUrl;
	}
}
