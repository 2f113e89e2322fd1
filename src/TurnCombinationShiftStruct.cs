/// <summary>
/// One move pattern as offsets from a base cell: the same-colored partner, the cell a gem is
/// swapped into, and the candidate cells for the third gem.
/// </summary>
public class TurnCombinationShiftStruct
{   
    public Cell mustHave;
    public Cell swappingCell;
    public int[][] needOne;
    
    public TurnCombinationShiftStruct(int mustHaveRow, int musthaveCol, int swappingCellRow, int swappingCellCol, int[][] targetNeedOne)
    {   
        mustHave = new Cell(mustHaveRow, musthaveCol);
        swappingCell = new Cell(swappingCellRow, swappingCellCol);
        needOne = targetNeedOne;
    }    
}
