/*
 * Holds boost entries, registers them with the library base in Init, then publishes the static
 * instance; GetItem casts the base lookup by id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boost library.
/// </summary>

[System.Serializable]
public class BoostLibrary : BaseLibrary
{
    [SerializeField]
    public List<BoostLibItem> items = new List<BoostLibItem>();

    public static BoostLibrary instance { get; private set; }

    public override void Init()
    {
        Init<BoostLibItem>(items);
        instance = this;
    }

	public BoostLibItem GetItem(int id)
	{
		return (BoostLibItem)base.GetBaseItem(id);
	}
}
