/*
 * Models one board cell for a gem-matching game. It holds links to its eight neighbours and two
 * portal cells, the level-editor element list with flags derived from it, the current gem and a
 * lock count. Load rebuilds the flags, shell and block from an editor record, and it snapshots the
 * neighbour links at that moment, so those links must be set before Load is called. Shell and
 * block each advance through a chain of library items via nextCellElement. The stored callback
 * runs when the shell chain reaches a null item. CellDataSaver copies the row, column and elements
 * so RestoreFromSave can reset the cell from that snapshot.
 */
using System.Collections.Generic;

public class CellData
{
    public CellData topCell, bottomCell, leftCell, rightCell;
    public CellData topLeftCell, topRightCell, bottomLeftCell, bottomRightCell;
    public CellData topPortalCell, bottomPortalCell;    
    public float lastGemFallSpeed;
    public bool hitLock = false;
    public int row, col;

    /// <summary>
    /// The callback is invoked by TransformShell when the last shell stage goes away, so a null
    /// callback would throw at that point.
    /// </summary>
    public CellData(int row, int col, System.Action<CellData> callback)
    {
        this.row = row;
        this.col = col;
        this.OnShellRemoved = callback;
    }

    // HINT: Это данные из редактора уровней
    public bool enabled = false;
    public bool hasGenerator = false;
    public bool hasFloor = false;
    public bool hasFetter = false;
    public bool hasQuicksand = false;
    public bool hasRuneReceiver = false;

    public bool hasPortal = false;
    public bool hasPortalInput = false;
    public int portalID = 0;

    public bool hasPortalColorConverter = false;

    public bool hasMovableGarbageStartPosition = false;
    public bool hasAntilineGarbageStartPosition = false;
    public bool hasBirdStartPosition = false;
    public bool hasTimerBombStartPosition = false;

    public List<CellElementLibItem> elements = new List<CellElementLibItem>();
    public CellElementLibItem shell;
    public ColorLibItem shellColor; // NOTE: Может отсутствовать
    public CellElementLibItem block;
    private System.Action<CellData> OnShellRemoved;

    public GemData gem { get; set; }
    public int lockCount { get; set; }

    private List<CellData> neighbors;

    public void Load(FieldCellStruct source)
    {
        enabled = true;
        // Element ids are appended to the existing list, not replacing it.
        foreach (int elementId in source.elements)
        {
            elements.Add(CellElementLibrary.instance.GetItem(elementId));
        }
        var library = CellElementLibrary.instance;
        // Each flag is true only if the matching library item is present in the list, by reference
        // or Equals comparison.
        hasGenerator = elements.Contains(library.generatorItem);
        hasFloor = elements.Contains(library.floorItem);
        hasFetter = elements.Contains(library.fetterItem);
        hasQuicksand = elements.Contains(library.quicksandItem);
        hasRuneReceiver = elements.Contains(library.runeRecieverItem);
        hasMovableGarbageStartPosition = elements.Contains(library.movableGarbageStartPositionItem);
        hasAntilineGarbageStartPosition = elements.Contains(library.antilineGarbageStartPositionItem);
        hasBirdStartPosition = elements.Contains(library.birdStartPosition);
        hasPortalColorConverter = elements.Contains(library.colorConverterPortalItem);
        hasTimerBombStartPosition = elements.Contains(library.timerBombStartPosition);
        // A portal id of 0 means no portal; in that case hasPortalInput and portalID keep their
        // previous values.
        hasPortal = source.portal.id != 0;
        // A color of 0 leaves shellColor null.
        shellColor = source.colorShell.color != 0 ? ColorLibrary.instance.GetItem(source.colorShell.color) : null;
        if (hasPortal)
        {
            hasPortalInput = source.portal.isInput;
            portalID = source.portal.id;
        }
        UpdateShell();
        UpdateBlock();

        // Neighbours are listed clockwise from top, and any link that is null at this moment stays
        // in the list as a null entry.
        neighbors = new List<CellData>() {
            topCell, topRightCell, rightCell, bottomRightCell,
            bottomCell, bottomLeftCell, leftCell, topLeftCell};
    }

    /// <summary>
    /// The first shell element in list order wins; if there is none, shell stays null.
    /// </summary>
    void UpdateShell()
    {
        shell = null;
        foreach (var element in elements)
        {
            if (element.isShell)
            {
                shell = element;
                break;
            }
        }
    }

    /// <summary>
    /// The first block element in list order wins; if there is none, block stays null.
    /// </summary>
    void UpdateBlock()
    {
        block = null;
        foreach (var element in elements)
        {
            if (element.isBlock)
            {
                block = element;
                break;
            }
        }
    }

    public bool TestAllowsSwapOutGem()
    {
        // A fetter pins the gem in place, so an empty or fettered cell cannot swap.
        return gem != null && !hasFetter;
    }

    public void SwapGemWith(CellData other)
    {
        var tempGem = gem;
        gem = other.gem;
        other.gem = tempGem;
    }

    /// <summary>
    /// Row is checked before column, so (1, 1) returns bottomCell. Any pair matching no single-step
    /// direction, such as (0, 0), gives null.
    /// </summary>
    public CellData GetAdjacentCell(int rowDelata, int colDelta)
    {
        if (rowDelata == 1) return bottomCell;
        if (rowDelata == -1) return topCell;
        if (colDelta == 1) return rightCell;
        if (colDelta == -1) return leftCell;
        return null;
    }

    public void RemoveFetter()
    {
        elements.Remove(CellElementLibrary.instance.fetterItem);
        hasFetter = false;
    }

    public void RemoveQuicksand()
    {
        elements.Remove(CellElementLibrary.instance.quicksandItem);
        hasQuicksand = false;
    }

    public void AddQuicksand()
    {
        elements.Add(CellElementLibrary.instance.quicksandItem);
        hasQuicksand = true;
    }

    /// <summary>
    /// Requires a non-null shell, because shell.nextCellElement is read after the removal. A stage
    /// with a next item swaps in that item and plays the ice sound. Otherwise shell stays null, the
    /// glass sound plays and the removal callback fires.
    /// </summary>
    public void TransformShell()
    {
        elements.Remove(shell);
        shell = CellElementLibrary.instance.GetItem(shell.nextCellElement);
        if (shell != null)
        {
            AudioManager.instance.Play("shell_2_ice");
            elements.Add(shell);
        }
        else
        {
            AudioManager.instance.Play("shell_1_glass");
            OnShellRemoved(this);        
        }
    }

    /// <summary>
    /// Unlike TransformShell, a finished block chain leaves block null with no sound and no
    /// callback.
    /// </summary>
    public void TransformBlock()
    {
        elements.Remove(block);
        block = CellElementLibrary.instance.GetItem(block.nextCellElement);
        if (block != null)
        {
            elements.Add(block);
        }
    }

    // HINT: Если хоть один пункт нарушен, то сквозь клетку проваливаться нельзя
    public bool IsAllowsVerticalFallOut()
    {
        // A disabled cell always passes. A floor stops only vertical fall-out; the diagonal check
        // below ignores it.
        return !(enabled && (hasFloor || hasFetter || block != null || hasQuicksand));
    }

    public bool IsAllowsDiagonalFallOut()
    {
        return !(enabled && (hasFetter || block != null || hasQuicksand));
    }

    public bool IsAllowsVerticalFallIn()
    {
        return !(enabled && (hasFetter || block != null || hasQuicksand));
    }

    public bool hasMovableGarbageGem
    {
        get { return gem != null && gem.libItem == GemLibrary.instance.movableGarbage; }
    }

    public bool hasAntilineGarbageGem
    {
        get { return gem != null && gem.libItem == GemLibrary.instance.antilineGarbage; }
    }

    public bool hasBirdGem
    {
        get { return gem != null && gem.libItem == GemLibrary.instance.birdItem; }
    }

    public bool hasTimerBomb
    {
        get { return gem != null && gem.libItem == GemLibrary.instance.timerBombItem; }
    }

    public List<CellData> GetNeighborsList(bool withSelf = false)
    {
        // The caller gets a fresh copy, so adding self or editing the result leaves the stored
        // neighbour list unchanged.
        var res = new List<CellData>(neighbors);
        if (withSelf)
            res.Add(this);
        return res;
    }

    public bool IsNeighbors(CellData cell)
    {
        // Because edge neighbours are stored as nulls, passing null returns true for a cell on the
        // board border.
        return neighbors.IndexOf(cell) > -1;
    }

    /// <summary>
    /// Straight-line distance in cell units. For example, (row 0, col 0) to (row 3, col 4) gives
    /// sqrt(16 + 9) = 5. The squares are computed in int before conversion.
    /// </summary>
    public static float GetNormalDistance(CellData startCell, CellData targetCell)
    {
        int targetCol = targetCell.col;
        int targetRow = targetCell.row;
        int startCol = startCell.col;
        int startRow = startCell.row;
        float colSquared = (targetCol - startCol) * (targetCol - startCol);
        float rowSquared = (targetRow - startRow) * (targetRow - startRow);
        return (float)System.Math.Sqrt(colSquared + rowSquared);
    }

    public void RestoreFromSave(CellDataSaver data)
    {
        var library = CellElementLibrary.instance;
        // The cell takes a copy of the saver's list, so the snapshot can be restored again. Only
        // fetter and quicksand flags are recomputed, along with shell and block, and the gem is
        // cleared for the caller to place again.
        this.elements = new List<CellElementLibItem>(data.elements);
        hasFetter = data.elements.IndexOf(library.fetterItem) >= 0;
        hasQuicksand = data.elements.IndexOf(library.quicksandItem) >= 0;
        UpdateShell();
        UpdateBlock();
        gem = null;
    }
}

public class CellDataSaver
{
    public int row;
    public int col;
    public List<CellElementLibItem> elements;

    /// <summary>
    /// The element list is copied, so later changes to the cell do not alter the snapshot.
    /// </summary>
    public CellDataSaver(CellData data)
    {
        row = data.row;
        col = data.col;
        elements = new List<CellElementLibItem>(data.elements);
    }
}
