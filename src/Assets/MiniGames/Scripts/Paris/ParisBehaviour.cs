/*
 * Gives the same ILevel data as MesozoicBehaviour with this location's values: smaller decor
 * values, a second decor count of 3, and its own event cell keys. The background id pairs, event
 * offsets and the flow of CreateEventDecor are the same, including clearing the level controller's
 * isEventStarted flag on the closing piece.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParisBehaviour : ILevel {
	Vector3 eventStartOffset = new Vector3(0.0f, 1.24f, 0.0f);
	Vector3 eventEndOffset = new Vector3(0.0f, -0.5f, 0.0f);

	public void AddDecor(ref Dictionary<int, int> objsOnLevel) {
		objsOnLevel.Add(111, 1);
		objsOnLevel.Add(1040, 10);
		objsOnLevel.Add(1042, 10);
		objsOnLevel.Add(1043, 10);
		objsOnLevel.Add(1044, 10);
		objsOnLevel.Add(1045, 10);
		objsOnLevel.Add(1057, 10);
		objsOnLevel.Add(1058, 10);
		objsOnLevel.Add(1047, 10);
		objsOnLevel.Add(1048, 10);
		objsOnLevel.Add(1049, 1);
	}

	public void SetDecorCount(ref int[] values) {
		values[0] = 5;
		// Mesozoic sets 5 here, so this location asks for fewer of the second kind.
		values[1] = 3;
	}

	public void SetBackground(out int[] commonEvent, out int[] specialEvent) {
		commonEvent   = new int[] { 1040, 1041 };
		specialEvent = new int[] { 1047, 1056 };
	}

	public void SetKeyPath(ref Dictionary<int, string> constDictionary) {
		foreach (var item in Garmerel.Constants.CELL.LEVEL.PARIS.keyPath) {
			constDictionary.Add(item.Key, item.Value);
		}

		// Throws if the Paris table already holds key 111.
		constDictionary.Add(111, Garmerel.Constants.CELL.keyPath[111]);
	}

	public void CreateEventDecor(List<CellUnit> cellUnits, bool isLast, Vector3 backgroundPos, int i) {
		// An opening call during a running event is skipped; only the closing call continues.
		if (Player.Contollers.level.isEventStarted && !isLast) return;

		var pos = eventStartOffset;
		if (isLast) {
			pos = eventEndOffset;
			Player.Contollers.level.isEventStarted = false;
		}

		// An i of 2 places "doorP_sp"; every other value places "enterP". Both use the same offset
		// rule.
		if (i == 2) {
			cellUnits.Add(new CellUnit("doorP_sp", new Vector3[3] { backgroundPos - pos, Vector3.zero, Vector3.zero }));
		} else {
			cellUnits.Add(new CellUnit("enterP", new Vector3[3] { backgroundPos - pos, Vector3.zero, Vector3.zero }));
		}
	}
}
