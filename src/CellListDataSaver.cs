/*
 * Snapshots each cell into a CellDataSaver in list order; the constructor does not set shellCount,
 * so it stays 0 until assigned.
 */
using System.Collections.Generic;

public class CellListDataSaver {

    public CellListDataSaver(List<CellData> list) {
        savedList = new List<CellDataSaver>();
        foreach (var cell in list) {
            savedList.Add(new CellDataSaver(cell));
        }
    }

    public int shellCount;
    public List<CellDataSaver> savedList { get; private set; }
}
