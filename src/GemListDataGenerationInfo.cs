/*
 * Builds one random fill of a set of cells and can undo it. PrepareCells keeps the usable cells
 * (enabled, no block, no quicksand) as work cells and sorts them into sub-lists for generators,
 * unfettered cells and the start positions. Generate places runes, garbage, birds, timer bombs,
 * color bombs, coins and clews in random empty cells of their lists, then gives every remaining
 * empty work cell a plain colored gem. Each placed gem is logged with the action that hands it
 * back, so Reset can undo the whole fill for another try, and PushGemsToList passes the accepted
 * gems on.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

using PFExtensions;

public class GemListDataGenerationInfo
{
    public List <CellData> workCells = new List <CellData> ();
    public List <CellData> freeCells = new List <CellData> ();
    public List <CellData> generatorCells = new List <CellData> ();
    public List <CellData> movableGarbageStartPositionCells = new List <CellData> ();
    public List <CellData> antilineGarbageStartPositionCells = new List <CellData> ();
    public List <CellData> birdStartPositionCells = new List <CellData> ();
    public List <CellData> timerBombStartPositionCells = new List <CellData> ();

    private List <GemListDataGenerationGemInfo> generatedGemInfos = new List<GemListDataGenerationGemInfo> ();

    public GemListDataGenerationInfo ()
    {
    }

    /// <summary>
    /// Every sub-list is a subset of workCells, so Reset clearing workCells also covers all
    /// placements in the sub-lists.
    /// </summary>
    public void PrepareCells(List<CellData> sourceCellList)
    {
        foreach (CellData cell in sourceCellList)
        {
            if (! cell.enabled || cell.block != null || cell.hasQuicksand)
            {
                continue;
            }

            this.workCells.Add (cell);

            if (cell.hasGenerator)
            {
                this.generatorCells.Add (cell);
            }

            if (! cell.hasFetter)
            {
                this.freeCells.Add (cell);
            }

            if (cell.hasMovableGarbageStartPosition) {
                this.movableGarbageStartPositionCells.Add (cell);
            }

            if (cell.hasAntilineGarbageStartPosition) {
                this.antilineGarbageStartPositionCells.Add (cell);
            }

            if (cell.hasBirdStartPosition) {
                this.birdStartPositionCells.Add (cell);
            }

            if (cell.hasTimerBombStartPosition) {
                this.timerBombStartPositionCells.Add (cell);
            }
        }
    }

    public void Generate (LevelData level)
    {
        // Runes go only onto generator cells, and only on free-generation levels.
        if (level.hasRunesForGeneration && level.levelLib.isFreeGreneration)
        {
            TryGenerateGems (generatorCells, level.PopRuneForGeneration, level.PushRuneForGeneration);            
        }

        if (level.cells.hasMovableGarbageStartPosition) {
            // The count comes from all start positions in level.cells and can exceed the filtered
            // list; TryGenerateGems stops once no empty cell is left.
            TryGenerateGems (movableGarbageStartPositionCells, PopMovableGarbageGem, PushMovableGarbageGem, level.cells.GetMovableGarbageStartPositions ().Count);
        }

        if (level.cells.hasAntilineGarbageStartPosition) {
            TryGenerateGems (antilineGarbageStartPositionCells, PopAntilineGarbageGem, PushAntilineGarbageGem, level.cells.GetAntilineGarbageStartPositions ().Count);
        }

        if (level.hasBirdForGeneration)
        {
            TryGenerateGems (birdStartPositionCells, level.PopBirdForGeneration, level.PushBirdForGeneration, level.cells.GetBirdStartPosition ().Count);
        }

        if (level.hasTimerBombs)
        {
            TryGenerateGems (timerBombStartPositionCells, level.PopTimerBombForGeneration, level.PushTimerBombForGeneration, timerBombStartPositionCells.Count);
        }

        if (level.hasColorBombsForGeneration)
        {
            TryGenerateGems (freeCells, level.PopColorBombForGeneration, level.PushColorBombForGeneration);
        }

        if (level.hasCoinsForGeneration)
        {
            TryGenerateGems (freeCells, level.PopCoinForGeneration, level.PushCoinForGeneration);
        }

        if (level.hasClewForGeneration)
        {
            TryGenerateGems (freeCells, level.PopClewForGeneration, level.PushClewForGeneration);
        }

        // Runs last, so it fills every work cell the earlier steps left empty.
        TryGenerateSimpleGems (level);
    }

    private GemData PopMovableGarbageGem () {
        var gem = new GemData ();

        gem.LoadMovableGarbage ();
        
        return gem;
    }
    
    private void PushMovableGarbageGem (GemData gem) {
        gem.Cleanup ();
    }

    private GemData PopAntilineGarbageGem () {
        var gem = new GemData ();

        gem.LoadAntilineGarbage ();
        
        return gem;
    }
    
    private void PushAntilineGarbageGem (GemData gem) {
        gem.Cleanup ();
    }

    private void PushSimpleGem (GemData gem) {
        gem.Cleanup ();
    }

    /// <summary>
    /// Places up to count gems, each from popFunc, in random empty cells of cellList. It stops at
    /// the first missing cell before popping, so no gem is taken without a cell. pushFunc is stored
    /// so Reset can give the gem back.
    /// </summary>
    private void TryGenerateGems (List <CellData> cellList, System.Func <GemData> popFunc, System.Action <GemData> pushFunc, int count = 1)
    {
        for (var index = 0; index < count; index ++)
        {
            var cell = GetRandomCellWithoutGem (cellList);

            if (cell == null)
            {
                return;
            }

            var gem = popFunc();

            SetGemToCell (gem, cell);

            generatedGemInfos.Add (new GemListDataGenerationGemInfo (gem, pushFunc));
        }
    }

    private CellData GetRandomCellWithoutGem (List<CellData> list)
    {
        // Guards the empty source list.
        if (list.Count == 0)
        {
            return null;
        }

        var cellList = new List <CellData> ();

        foreach (CellData cell in list)
        {
            if (cell.gem == null)
            {
                cellList.Add (cell);
            }
        }

        return cellList.GetRandomElement ();
    }

    private void SetGemToCell(GemData gem, CellData cell)
    {
        gem.cell = cell;
        cell.gem = gem;
        gem.isFixed = true;
    }
    
    private void TryGenerateSimpleGems(LevelData level)
    {
        var emptyCellList = new List <CellData> ();

        foreach (CellData cell in this.workCells)
        {
            if (cell.gem == null)
            {
                emptyCellList.Add (cell);
            }
        }

        ArrayHelper.Shuffle (emptyCellList);
        
        List <int> targetColorIndices = level.levelLib.colors;

        var targetColorIndicesCount = targetColorIndices.Count;

        // Colors are handed out in turn from a random starting index. With colors [2,5,7] and a
        // start of 1, the shuffled cells get 5, 7, 2, 5, ..., so color counts differ by at most
        // one.
        var colorIndicesIndex = UnityEngine.Random.Range (0, targetColorIndicesCount);

        foreach (CellData cell in emptyCellList)
        {
            var targetColorIndex = targetColorIndices [colorIndicesIndex];

            colorIndicesIndex = (colorIndicesIndex + 1) % targetColorIndicesCount;
            
            var data = new GemData ();

            var colorItem = ColorLibrary.instance.GetItem (targetColorIndex);
            if (colorItem == null) {
                // The index is logged, but LoadSimple still receives the null item.
                Debug.Log (targetColorIndex);
            }
            data.LoadSimple (colorItem, false);

            SetGemToCell (data, cell);

            generatedGemInfos.Add (new GemListDataGenerationGemInfo (data, PushSimpleGem));
        }
    }

    /// <summary>
    /// Undoes the current fill: each record unlinks its gem and hands it back. The loop over
    /// workCells then clears the cell side of the link, which the records leave set.
    /// </summary>
    public void Reset()
    {
        foreach (GemListDataGenerationGemInfo info in generatedGemInfos)
        {
            info.Reset ();
        }

        generatedGemInfos.Clear ();

        foreach (CellData cell in workCells)
        {
            cell.gem = null;
        }
    }

    /// <summary>
    /// Appends gems in placement order; the records are kept, so a later Reset would still hand
    /// these gems back.
    /// </summary>
    public void PushGemsToList (List <GemData> list)
    {
        foreach (GemListDataGenerationGemInfo info in generatedGemInfos)
        {
            list.Add (info.gem);
        }
    }
}


/// <summary>
/// Undo record for one placed gem: Reset marks it unfixed, drops its cell and passes it to the
/// stored push action.
/// </summary>
public class GemListDataGenerationGemInfo
{
    public GemData gem {get; private set;}

    private System.Action <GemData> pushFunc;

    public GemListDataGenerationGemInfo (GemData gem, System.Action <GemData> pushFunc)
    {
        this.gem = gem;
        this.pushFunc = pushFunc;
    }

    public void Reset()
    {
        gem.isFixed = false;
        gem.cell = null;

        pushFunc.Invoke (gem);
    }
}
