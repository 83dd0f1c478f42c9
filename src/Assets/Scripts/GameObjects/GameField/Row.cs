/*
 * A serializable row made up of the cell containers it holds, in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public struct Row {

	public List<CellContainer> cellContainers;

	public Row(List<CellContainer> _cellContainers)
	{
		cellContainers = _cellContainers;
	}
}
