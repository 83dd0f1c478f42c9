/*
 * Pairs a level's title with the list of its rows.
 */
using System.Collections.Generic;

public struct Level {

	public string title;
	public List<Row> rows;

	public Level(string _title, List<Row> _rows)
	{
		title = _title;
		rows = _rows;
	}
}
