using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buffh library.
/// </summary>

[System.Serializable]
public class BuffLibrary : BaseLibrary
{
	[SerializeField]
	public List<BuffLibItem> items = new List<BuffLibItem>();

	public static BuffLibrary instance { get; private set; }

	public override void Init()
	{
		Init<BuffLibItem>(items);
		instance = this;
	}

	public BuffLibItem GetItem(int id)
	{
		return (BuffLibItem)base.GetBaseItem(id);
	}
}
