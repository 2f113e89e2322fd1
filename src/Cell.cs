/// <summary>
/// Row and column of a board position; GetIndex gives a row-major index, so row 2, col 3 with 5
/// columns gives 13.
/// </summary>
public class Cell {
    
    public int row;
    public int col;
    
    public Cell (int row = 0, int col = 0)
    {
        this.row = row;
        this.col = col;
    }

    public int GetIndex (int colCount) {
        return col + colCount * row;
    }
}
