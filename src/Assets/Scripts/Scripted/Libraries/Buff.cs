/*
 * Holds buff entries, registers them with the library base in Init and publishes the static
 * instance; GetItem casts the base lookup by id.
 */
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

	public enum Buffs
	{
		Coin = 1,
		Pepper = 2,
		Heart = 3,
		Gold_Horseshoe = 5
	}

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

public static class BuffTypes
{
	/// <summary>
	/// Heart's value, 3, as a compile-time int constant; note that Buffs has no member for 4.
	/// </summary>
	public const int Life = (int)BuffLibrary.Buffs.Heart;
}
