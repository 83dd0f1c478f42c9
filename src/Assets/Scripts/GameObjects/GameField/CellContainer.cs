/*
 * A container groups cell units under a root transform; each unit holds either a cell or a
 * resource path with three vectors copied from the input.
 */
using System.Collections.Generic;
using UnityEngine;



[System.Serializable]
public struct CellContainer
{
	public List<CellUnit> cellUnits;
	public Transform root;


	public CellContainer(List<CellUnit> _cellUnits, Transform _root)
	{
		cellUnits = _cellUnits;
		root = _root;
	}
}

public class CellUnit
{
	// Элемент, лежащий в ячейке 
	public Cell cell;

	public string resPath;

	public Vector3[] transform;


	public CellUnit(Cell _cell)
	{
		cell = _cell;
	}
	public CellUnit(string _resPath, Vector3[] _transform)
	{
		resPath = _resPath;
		transform = new Vector3[3];
		transform[0] = _transform[0];
		transform[1] = _transform[1];

		// If index 2 has an x of zero, it becomes Vector3.one, and this is also written back into
		// the caller's array.
		if(_transform[2].x == 0f)
		{
			_transform[2] = Vector3.one;
		}

		transform[2] = _transform[2];
	}
}
