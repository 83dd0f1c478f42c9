using System.Collections.Generic;
using UnityEngine;

//Интерфейс, который служит для гибкости конструктора уровней.
//Новые локации расширяются в реализациях данного интерфейса.
public interface ILevel {
	void AddDecor(ref Dictionary<int, int> objsOnLevel);
	void SetDecorCount(ref int[] values);
	void SetBackground(out int[] commonEvent, out int[] specialEvent);
	void SetKeyPath(ref Dictionary<int, string> constDictionary);
	void CreateEventDecor(List<CellUnit> cellUnits, bool isLast, Vector3 backgroundPos, int i);
}
