/*
 * Holds cell entries, registers them with the library base in Init, then publishes the static
 * instance that lookups by id go through.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cell library.
/// </summary>

[System.Serializable]
public class CellLibrary : BaseLibrary
{
	[SerializeField]
	public List<CellLibItem> items = new List<CellLibItem>();

	public static CellLibrary instance { get; private set; }

    public override void Init()
	{
        Init(items);
		instance = this;
	}

	public CellLibItem GetItem(int id)
	{
		return (CellLibItem)base.GetBaseItem(id);
	}
}
