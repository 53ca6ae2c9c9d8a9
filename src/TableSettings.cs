using System;
using UnityEngine;

/// <summary>
/// Splits an element into a grid of equal cells, counted from the top-left cell (0,0).
/// </summary>
[Serializable]
public class TableSettings {
	public int columns = 1;
	public int rows = 1;

	/// <summary>
	/// The cell at column and row of area; with 4 columns over a 400 wide area, column 2 starts at
	/// x + 200 and is 100 wide.
	/// </summary>
	public Rect GetRect(Rect area, int column, int row) {
		float cellWidth = area.width / Mathf.Max(columns, 1);
		float cellHeight = area.height / Mathf.Max(rows, 1);
		return new Rect(area.x + column * cellWidth, area.y + row * cellHeight, cellWidth, cellHeight);
	}

	/// <summary>
	/// Replaces the grid, so a row of buttons can follow the number of entries it shows.
	/// </summary>
	public void ForceGrid(int columns, int rows) {
		this.columns = columns;
		this.rows = rows;
	}
}
