/*
 * Supplies farm settings through ILevel: decor ids with counts, two count values, one background
 * id pair, key paths, and no event decor.
 */
using System.Collections.Generic;
using UnityEngine;

//Ферма: без событий, особые блоки идут на обычном фоне.
public class FarmBehaviour : ILevel {
	public void AddDecor(ref Dictionary<int, int> objsOnLevel) {
		// Dictionary.Add throws on an existing key, so the caller's dictionary must not already
		// hold these ids.
		objsOnLevel.Add(111, 1);
		objsOnLevel.Add(1040, 25);
		objsOnLevel.Add(1042, 10);
		objsOnLevel.Add(1043, 10);
		objsOnLevel.Add(1044, 10);
		objsOnLevel.Add(1045, 10);
	}

	public void SetDecorCount(ref int[] values) {
		values[0] = 5;
		values[1] = 5;
	}

	public void SetBackground(out int[] commonEvent, out int[] specialEvent) {
		commonEvent  = new int[] { 1040, 1041 };
		specialEvent = commonEvent;
	}

	public void SetKeyPath(ref Dictionary<int, string> constDictionary) {
		foreach (var item in Garmerel.Constants.CELL.LEVEL.FARM.keyPath) {
			constDictionary.Add(item.Key, item.Value);
		}

		// Id 111 comes from the shared table; Add throws if the farm table already contains it.
		constDictionary.Add(111, Garmerel.Constants.CELL.keyPath[111]);
	}

	public void CreateEventDecor(List<CellUnit> cellUnits, bool isLast, Vector3 backgroundPos, int i) {
	}
}
