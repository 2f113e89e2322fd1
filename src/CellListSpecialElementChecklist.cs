using System.Collections.Generic;

/// <summary>
/// The cells of a level that hold a special element (anything but a plain cell), gathered once
/// when the board loads.
/// </summary>
public class CellListSpecialElementChecklist
{
	private List<CellData> cells;

	public CellListSpecialElementChecklist(List<CellData> list)
	{
		cells = list.FindAll(cell => cell.elements.Count > 0);
	}

	public void Clear()
	{
		cells.Clear();
	}
}
