/*
 * Holds the gems of one level board: it fills the cell matrix at load, keeps counts of coins,
 * clews, runes, birds and timer bombs, and finds the moves available to the player. Load chooses
 * either a full random fill or the level's custom fill entries, with the enabled cells those
 * entries leave over filled at random. A random fill is undone and redone until no three colored
 * gems line up and at least one move exists. GetMoveCount checks every enabled cell against six
 * offset patterns and against special-piece combos, and it rebuilds availableTurns, which
 * GetRandomTurnVariant draws from. StuporShuffle swaps gems at random until a move exists.
 * RestoreFromSave reads level.levelLib, so Load must have set level first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PFExtensions;
using System;

public class GemListData
{
    /// <summary>
    /// Move patterns that GetMoveCount tests from each base cell; every offset is a (row, column)
    /// pair relative to that cell.
    /// </summary>
    private List <TurnCombinationShiftStruct> TURN_COMBINTION_SHIFTS;
    /// <summary>
    /// Two same-colored gems sit side by side, and a third can move into the cell just before them.
    /// For a base at (3,4), the partner is at (3,5), the gap is (3,3), and the candidates are
    /// (3,2), (2,3) and (4,3).
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_1 = new TurnCombinationShiftStruct(0, 1, 0, -1, new int[][] {new int[] {0, -2}, new int[] {-1, -1}, new int[] {1, -1}});
    /// <summary>
    /// Mirror of SHIFT_1: the partner is at column -1, and the third gem moves into column +1 from
    /// one of the cells around it.
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_2 = new TurnCombinationShiftStruct(0, -1, 0, 1, new int[][] {new int[] {0, 2}, new int[] {1, 1}, new int[] {-1, 1}});
    /// <summary>
    /// Same as SHIFT_1 along rows: the partner is one row below, and the third gem moves into the
    /// cell one row above from its left, its right or two rows up.
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_3 = new TurnCombinationShiftStruct(1, 0, -1, 0, new int[][] {new int[] {-1, 1}, new int[] {-2, 0}, new int[] {-1, -1}});
    /// <summary>
    /// Mirror of SHIFT_3: the partner is one row above, and the third gem moves into the cell one
    /// row below.
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_4 = new TurnCombinationShiftStruct(-1, 0, 1, 0, new int[][] {new int[] {1, 1}, new int[] {2, 0}, new int[] {1, -1}});
    /// <summary>
    /// The partner is two columns away, and a same-colored gem above or below the gap at column +1
    /// moves in to complete the line.
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_5 = new TurnCombinationShiftStruct(0, 2, 0, 1, new int[][] {new int[] {1, 1}, new int[] {-1, 1}});
    /// <summary>
    /// Vertical form of SHIFT_5: the partner is two rows below, and the gap at row +1 is filled
    /// from its left or right.
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_6 = new TurnCombinationShiftStruct(2, 0, 1, 0, new int[][] {new int[] {1, 1}, new int[] {1, -1}});

    private LevelData level;
    private CellListData cells;

    private LevelLibItem levelLib;
    /// <summary>
    /// All gems this class tracks; the five counters are kept in step with it by
    /// UpdateSpecialGemCounters, AddGem and RemoveGem.
    /// </summary>
    public List <GemData> list {get; private set;}

    /// <summary>
    /// One entry per move found by the latest GetMoveCount run: either [neighbor, special gem] or
    /// [mustHave gem, needOne gem, base gem].
    /// </summary>
    private List <List <GemData>> availableTurns;

    /// <summary>
    /// Cells handed to random generation: all enabled cells, or only the enabled cells left without
    /// a custom fill entry.
    /// </summary>
    private List <CellData> autoGenerationCellList;

    public int coinCount {get; private set;}
    public int clewCount {get; private set;}
    public int runeCount {get; private set;}
    public int birdCount {get; private set;}
    public int timerBombCount {get; private set;}

    /// <summary>
    /// Set when a manual fill places a timer bomb; Clear resets it.
    /// </summary>
    public bool hasTimerBombsStartPositions = false;

    public GemListData()
    {
        list = new List <GemData> ();
        availableTurns = new List <List <GemData>> ();

        // The order matters: CheckSpecMatchPatterns stops at the first pattern that matches, so
        // this order decides which gems a cell's recorded move names.
        TURN_COMBINTION_SHIFTS = new List<TurnCombinationShiftStruct> () {SHIFT_1, SHIFT_2, SHIFT_3, SHIFT_4, SHIFT_5, SHIFT_6};
    }

    public void Load(LevelData level)
    {
        this.level = level;
        cells = level.cells;
        levelLib = level.levelLib;

        // Reset here because UpdateSpecialGemCounters only adds to the counters.
        coinCount = 0;
        clewCount = 0;
        runeCount = 0;
        birdCount = 0;
        timerBombCount = 0;
        
        // A level without free generation still gets a full random fill when isSpecialTutorialCase
        // holds.
        if (levelLib.isFreeGreneration || isSpecialTutorialCase)
        {
            autoGenerationCellList = cells.GetEnabledCellArray();
            
            Generate();
        }
        else
        {
            FillManually();
        }
    }

    /// <summary>
    /// True only for usual-type levels whose dotID is 1 to 6 and whose tutorial scenario of the
    /// same number is passed; any other dotID gives false.
    /// </summary>
    private bool isSpecialTutorialCase
    {
        get
        {
            if (!levelLib.isUsualType)
            {
                return false;
            }

            if (
                (levelLib.dotID == 1 && UserData.instance.tutorial.TestScenarioPassed (1)) ||
                (levelLib.dotID == 2 && UserData.instance.tutorial.TestScenarioPassed (2)) ||
                (levelLib.dotID == 3 && UserData.instance.tutorial.TestScenarioPassed (3)) ||
                (levelLib.dotID == 4 && UserData.instance.tutorial.TestScenarioPassed (4)) ||
                (levelLib.dotID == 5 && UserData.instance.tutorial.TestScenarioPassed (5)) ||
                (levelLib.dotID == 6 && UserData.instance.tutorial.TestScenarioPassed (6))
            )
            {
                return true;
            }

            return false;
        }
    }


    private void Generate()
    {
        var generationInfo = new GemListDataGenerationInfo ();
        generationInfo.PrepareCells (autoGenerationCellList);
        
        ProcessGenerationFill (generationInfo);

        // The dot 4 level whose scenario is not yet passed gets two fixed special gems on top of
        // the accepted random fill.
        if (levelLib.isUsualType && levelLib.dotID == 4 && ! UserData.instance.tutorial.TestScenarioPassed (4)) {
            ApplyTutorialLevelHack ();
        }
    }

    /// <summary>
    /// Turns the gems at matrix[4][2] and matrix[4][3] into a bomb and a line item with isVertical
    /// true. It needs gems at both positions, so the board must have at least five rows and four
    /// columns.
    /// </summary>
    private void ApplyTutorialLevelHack ()
    {
        var bombGem = cells.matrix [4] [2].gem;
        bombGem.Transform (GemLibrary.instance.bombItem);
            
        var rocketGem = cells.matrix [4] [3].gem;
        rocketGem.Transform (GemLibrary.instance.lineItem, true);
    }

    /// <summary>
    /// Fills the cells, then checks the result. If any three colored gems line up, or no move
    /// exists, it resets and recurses, and it keeps doing so until a fill passes both tests.
    /// </summary>
    private void ProcessGenerationFill (GemListDataGenerationInfo generationInfo)
    {
        // Reset hands every placed gem back and empties the work cells, so each new attempt starts
        // from the same empty cells.
        System.Action repeatableHandler = () => {
            generationInfo.Reset ();
            ProcessGenerationFill (generationInfo);
        };

        generationInfo.Generate (level);

        // Only whether a gem is found matters here; the gem itself is not used.
        if (FindTripleMatchCenterGem (cells.rowCount, cells.colCount, cells.matrix) != null) {
            repeatableHandler ();
            return;
        }

        // CheckHasMoves also rebuilds availableTurns, so on success the recorded moves match the
        // final board.
        if (! CheckHasMoves ()) {
            repeatableHandler ();
            return;
        }

        // Gems join list only once a fill is accepted. The counters then count the whole list,
        // including gems FillManually added before calling Generate.
        generationInfo.PushGemsToList (list);
        UpdateSpecialGemCounters ();
    }

    /// <summary>
    /// Adds to the counters without resetting them. The tests are separate ifs, so a gem whose item
    /// is both guidable and timerBombItem would raise runeCount and timerBombCount.
    /// </summary>
    private void UpdateSpecialGemCounters ()
    {
        GemLibrary lib = GemLibrary.instance;

        foreach (GemData gem in list)
        {
            if (gem.libItem.isGuidable && gem.libItem != lib.coinItem && gem.libItem != lib.clewItem && gem.libItem != lib.birdItem)
            {
                this.runeCount ++;
            }
            
            if (gem.libItem == lib.coinItem)
            {
                this.coinCount ++;
            }
            
            if (gem.libItem == lib.clewItem)
            {
                this.clewCount ++;
            }
            
            if (gem.libItem == lib.birdItem)
            {
                this.birdCount ++;
            }
            
            if (gem.libItem == lib.timerBombItem)
            {
                this.timerBombCount ++;
            }
        }
    }

    /// <summary>
    /// Links gem and cell in both directions and marks the gem fixed; GemListDataGenerationInfo has
    /// the same helper.
    /// </summary>
    private void SetGemToCell(GemData gem, CellData cell)
    {
        gem.cell = cell;
        cell.gem = gem;
        gem.isFixed = true;
    }

    /// <summary>
    /// Finds three colored gems of one color in a line and returns the middle one, or null if there
    /// are none. Rows are checked before columns.
    /// </summary>
    private GemData FindTripleMatchCenterGem(int rowCount, int colCount, CellData [][] matrix)
    {
        System.Func<GemData> testHorizontalPattern = () => {
            for (var rowIndex = 0; rowIndex < rowCount; rowIndex ++)
            {
                var row = matrix[rowIndex];
                // Start columns stop at colCount - 3, so both rightCell steps stay inside the row;
                // neighbors are reached through rightCell links, not by index.
                for (var colIndex = 0; colIndex < colCount - 2; colIndex ++)
                {
                    var currentCell = row [colIndex];
                    var currentGem = currentCell.gem;
                    if (currentGem == null || ! currentGem.libItem.isColored)
                    {
                        continue;
                    }

                    var currentRightCell = currentCell.rightCell;
                    var currentRightGem = currentRightCell.gem;
                    if (currentRightGem == null || ! currentRightGem.libItem.isColored || currentRightGem.color != currentGem.color)
                    {
                        continue;
                    }

                    var currentRight1Cell = currentRightCell.rightCell;
                    var currentRight1Gem = currentRight1Cell.gem;

                    if (currentRight1Gem == null || ! currentRight1Gem.libItem.isColored || currentRight1Gem.color != currentGem.color)
                    {
                        continue;
                    }

                    return currentRightGem;
                }
            }

            return null;
        };

        System.Func<GemData> testVerticalPattern = () => {
            // Start rows stop at rowCount - 3 so that both bottomCell steps stay on the board.
            for (var rowIndex = 0; rowIndex < rowCount - 2; rowIndex ++)
            {
                var row = matrix[rowIndex];
                for (var colIndex = 0; colIndex < colCount; colIndex ++)
                {
                    var currentCell = row [colIndex];
                    var currentGem = currentCell.gem;
                    if (currentGem == null || ! currentGem.libItem.isColored)
                    {
                        continue;
                    }

                    var currentBottomCell = currentCell.bottomCell;
                    var currentBottomGem = currentBottomCell.gem;
                    if (currentBottomGem == null || ! currentBottomGem.libItem.isColored || currentBottomGem.color != currentGem.color)
                    {
                        continue;
                    }

                    var currentBottom1Cell = currentBottomCell.bottomCell;
                    var currentBottom1Gem = currentBottom1Cell.gem;

                    if (currentBottom1Gem == null || ! currentBottom1Gem.libItem.isColored || currentBottom1Gem.color != currentGem.color)
                    {
                        continue;
                    }

                    return currentBottomGem;
                }
            }

            return null;
        };

        var gem = testHorizontalPattern.Invoke ();

        if (gem == null)
        {
            gem = testVerticalPattern.Invoke();
        }

        return gem;
    }

    /// <summary>
    /// Same scan as FindTripleMatchCenterGem, but it returns a gem from the first triple found
    /// whose cell has no fetter, so the caller can move that gem.
    /// </summary>
    private GemData FindTripleMatchCenterGemInGame(int rowCount, int colCount, CellData [][] matrix)
    {
        System.Func<GemData> testHorizontalPattern = () => {
            for (var rowIndex = 0; rowIndex < rowCount; rowIndex ++)
            {
                var row = matrix[rowIndex];
                for (var colIndex = 0; colIndex < colCount - 2; colIndex ++)
                {
                    var currentCell = row [colIndex];
                    var currentGem = currentCell.gem;
                    if (currentGem == null || ! currentGem.libItem.isColored)
                    {
                        continue;
                    }

                    var currentRightCell = currentCell.rightCell;
                    var currentRightGem = currentRightCell.gem;
                    if (currentRightGem == null || ! currentRightGem.libItem.isColored || currentRightGem.color != currentGem.color)
                    {
                        continue;
                    }

                    var currentRight1Cell = currentRightCell.rightCell;
                    var currentRight1Gem = currentRight1Cell.gem;

                    if (currentRight1Gem == null || ! currentRight1Gem.libItem.isColored || currentRight1Gem.color != currentGem.color)
                    {
                        continue;
                    }

                    // Preference order: the middle gem first, then the first, then the third.
                    GemData gemToSwitch;

                    if (! currentRightGem.cell.hasFetter)
                    {
                        gemToSwitch = currentRightGem;
                    }
                    else if (! currentGem.cell.hasFetter)
                    {
                        gemToSwitch = currentGem;
                    }
                    else if (! currentRight1Gem.cell.hasFetter)
                    {
                        gemToSwitch = currentRight1Gem;
                    }
                    else
                    {
                        // If all three gems are fettered, the horizontal scan ends here with null
                        // and the vertical scan runs. A null result therefore does not prove the
                        // board has no triple.
                        gemToSwitch = null;
                    }

                    return gemToSwitch;
                }
            }

            return null;
        };

        System.Func<GemData> testVerticalPattern = () => {
            for (var rowIndex = 0; rowIndex < rowCount - 2; rowIndex ++)
            {
                var row = matrix[rowIndex];
                for (var colIndex = 0; colIndex < colCount; colIndex ++)
                {
                    var currentCell = row [colIndex];
                    var currentGem = currentCell.gem;
                    if (currentGem == null || ! currentGem.libItem.isColored)
                    {
                        continue;
                    }

                    var currentBottomCell = currentCell.bottomCell;
                    var currentBottomGem = currentBottomCell.gem;
                    if (currentBottomGem == null || ! currentBottomGem.libItem.isColored || currentBottomGem.color != currentGem.color)
                    {
                        continue;
                    }

                    var currentBottom1Cell = currentBottomCell.bottomCell;
                    var currentBottom1Gem = currentBottom1Cell.gem;

                    if (currentBottom1Gem == null || ! currentBottom1Gem.libItem.isColored || currentBottom1Gem.color != currentGem.color)
                    {
                        continue;
                    }

                    GemData gemToSwitch;

                    if (! currentBottomGem.cell.hasFetter)
                    {
                        gemToSwitch = currentBottomGem;
                    }
                    else if (! currentGem.cell.hasFetter)
                    {
                        gemToSwitch = currentGem;
                    }
                    else if (! currentBottom1Gem.cell.hasFetter)
                    {
                        gemToSwitch = currentBottom1Gem;
                    }
                    else
                    {
                        gemToSwitch = null;
                    }

                    return gemToSwitch;
                }
            }

            return null;
        };

        var gem = testHorizontalPattern.Invoke ();

        if (gem == null)
        {
            gem = testVerticalPattern.Invoke();
        }

        return gem;
    }

    /// <summary>
    /// Starts from gem itself, which always fails the loop test, so at least one random draw is
    /// made. It keeps drawing until it gets a colored gem of another color.
    /// </summary>
    private GemData FindDifferentColorGem (GemData gem, List <GemData> gemList)
    {
        var differentColoredGem = gem;

        while (! differentColoredGem.libItem.isColored || differentColoredGem.color == gem.color)
        {
            differentColoredGem = gemList.GetRandomElement ();
        }

        return differentColoredGem;
    }

    /// <summary>
    /// Also refreshes availableTurns as a side effect of GetMoveCount.
    /// </summary>
    public bool CheckHasMoves()
    {
        var lastAvalilableTurnsCount = GetMoveCount (cells.rowCount, cells.colCount, cells.matrix);

        return lastAvalilableTurnsCount > 0;
    }

    /// <summary>
    /// Counts the enabled cells that complete a pattern move, plus the swappable combo specials
    /// that have a partner beside them. The same swap can be counted from more than one cell; the
    /// callers here only compare the result with zero.
    /// </summary>
    private int GetMoveCount (int rowCount, int colCount, CellData [][] matrix)
    {
        // True only for an in-bounds, non-null, enabled cell; negative offsets and ragged rows are
        // handled here.
        System.Func<int, int, bool> CellTest = (int row, int col) => {
            if (row < 0 || col < 0)
            {
                return false;
            }

            if (row >= matrix.Length || matrix [row] == null)
            {
                return false;
            }

            if (col >= matrix [row].Length || matrix[row][col] == null)
            {
                return false;
            }

            return matrix[row][col].enabled;
        };

        // Adds the cell's own test for whether its gem may be swapped out.
        System.Func<int, int, bool> SwappableCellTest = (int row, int col) => {
            return CellTest.Invoke (row, col) && matrix[row][col].TestAllowsSwapOutGem ();
        };

        // shift.x is added to the row and shift.y to the column, so Vector2.up means column +1 and
        // Vector2.right means row +1. Together the four vectors cover all orthogonal neighbors.
        System.Func<int, int, Vector2, GemLibItem, bool> CheckNeighborOnSpecial = (int row, int col, Vector2 shift, GemLibItem mainGemLibItem) => {
            if (! SwappableCellTest.Invoke (row + (int) shift.x, col + (int) shift.y))
            {
                return false;
            }

            GemData gem = matrix [row + (int) shift.x] [col + (int) shift.y].gem;

            if (gem != null && GemLibrary.instance.TestItemsCanMakeComboSwap (mainGemLibItem, gem.libItem))
            {
                this.availableTurns.Add (new List <GemData> () {gem, matrix [row] [col].gem});
                return true;
            }

            return false;
        };

        Vector2 vecUp = Vector2.up;
        Vector2 vecDown = - Vector2.up;
        Vector2 vecRight = Vector2.right;
        Vector2 vecLeft = - Vector2.right;
        
        // Stops at the first partner that matches, so a special cell adds at most one entry and
        // one count.
        System.Func<int, int, GemLibItem, bool> CheckSpecialNeighbor = (int row, int col, GemLibItem mainGemLibItem) => {
            return CheckNeighborOnSpecial.Invoke(row, col, vecUp, mainGemLibItem) ||
                    CheckNeighborOnSpecial.Invoke(row, col, vecDown, mainGemLibItem) ||
                    CheckNeighborOnSpecial.Invoke(row, col, vecRight, mainGemLibItem) ||
                    CheckNeighborOnSpecial.Invoke(row, col, vecLeft, mainGemLibItem);
        };

        // Indexes the matrix directly, so the caller must already have passed CellTest at the
        // offset. Only the test gem's colored flag is checked; the base gem's color is compared as
        // it is.
        System.Func<int, int, int, int, bool> CheckSimilarColor = (int row, int col, int offsetRow, int offsetCol) => {
            CellData[ ]   baseRow = matrix[row];

            CellData   baseCell = baseRow[col];
            
            GemData   baseGem = baseCell.gem;
            
            CellData[ ]   testRow = matrix[(row + offsetRow)];

            CellData   testCell = testRow[(col + offsetCol)];
            
            GemData   testGem = testCell.gem;

            bool gemsExist = baseGem != null && testGem != null;

            return (gemsExist && testGem.libItem.isColored && baseGem.color == testGem.color);
        };
        
        var availableTurnGems = new List <GemData>();

        // A move needs three things: the gem's neighbor at swappingCell can be swapped out, the
        // mustHave cell matches in color, and some needOne cell matches and can be swapped. Only
        // the first matching needOne cell is recorded.
        System.Func<Vector2, Cell, Cell, int[ ][ ], bool> CheckMatchPatterns = (coord, mustHave, swappingCell, needOne) => {
            
            // A new list for each call drops a failed attempt's partial gems and keeps the
            // recorded entries from sharing one list.
            availableTurnGems = new List <GemData>();

            var mustHaveTrue = false; 
            var needOneTrue = false;

            var targetRow = (int) coord.x;
            var targetCol = (int) coord.y;
            
            var firstSwappable = SwappableCellTest.Invoke (targetRow + swappingCell.row, targetCol + swappingCell.col);

            var row = mustHave.row;
            var col = mustHave.col;
            
            // The mustHave gem stays in place, so it only needs to exist and be enabled, not be
            // swappable.
            var testable = CellTest.Invoke (targetRow + row, targetCol + col);
            
            if (testable && CheckSimilarColor.Invoke (targetRow, targetCol, row, col))
            {
                mustHaveTrue = true;

                availableTurnGems.Add (cells.matrix [targetRow + row] [targetCol + col].gem);
            }
            
            foreach (int [ ] index in needOne)
            {
                row = index[0];
                col = index[1];
                
                // The needOne gem is the one that moves into swappingCell, so its cell must let it
                // be swapped out.
                testable = SwappableCellTest.Invoke (targetRow + row, targetCol + col);
                
                if (testable && CheckSimilarColor.Invoke (targetRow, targetCol, row, col))
                {
                    needOneTrue = true;

                    availableTurnGems.Add (cells.matrix [targetRow + row] [targetCol + col].gem);

                    break;
                }
            }
            
            var result = needOneTrue && firstSwappable && mustHaveTrue;

            if (result)
            {
                // The base gem goes last, which gives the entry the shape [mustHave, needOne,
                // base].
                availableTurnGems.Add (cells.matrix [targetRow][targetCol].gem);

                availableTurns.Add (availableTurnGems);
            }
            
            return result;
        };
        
        System.Func<int, int, bool> CheckSpecMatchPatterns = (row, col) => {
            // The row is packed into x and the column into y, as CheckMatchPatterns unpacks them.
            var coord = new Vector2 (row, col);

            foreach (TurnCombinationShiftStruct shift in TURN_COMBINTION_SHIFTS)
            {
                if (CheckMatchPatterns.Invoke(coord, shift.mustHave, shift.swappingCell, shift.needOne))
                {
                    return true;
                }
            }

            return false;
        };

        var count = 0;

        // Cleared before the scan so that availableTurns holds only the moves of the current
        // board.
        availableTurns.Clear ();

        var lib = GemLibrary.instance;

        for (var row = 0; row < rowCount; row++)
        {
            for (var col = 0; col < colCount; col++)
            {
                // Reads matrix[row][col] without CellTest, so every position within rowCount by
                // colCount must hold a cell.
                if (! matrix [row] [col].enabled)
                {
                    continue;
                }

                if (CheckSpecMatchPatterns.Invoke (row, col))
                {
                    count ++;
                }

                var gem = matrix [row] [col].gem;

                // Special pieces that can combo with matching specials are counted as moves when
                // they can be swapped out next to a partner, even if no color line can form.
                if (gem != null && SwappableCellTest.Invoke (row, col) && lib.TestItemCanMakeComboSwapWithSame (gem.libItem))
                {
                    if (CheckSpecialNeighbor (row, col, gem.libItem))
                    {
                        count ++;
                    }
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Places a gem for each in-range, enabled custom fill entry and adds it to list. It then fills
    /// the other enabled cells at random through Generate, or, if none remain, just computes moves
    /// and counters.
    /// </summary>
    private void FillManually()
    {
        var rowcount = cells.rowCount;
        var colcount = cells.colCount;
        var matrix = cells.matrix;

        var customFilledCells = new List <CellData> ();

        foreach (CustomFillColorStruct customFillStruct in levelLib.customFillColors)
        {
            int row = customFillStruct.row;
            int col = customFillStruct.col;

            // Entries outside the board or on disabled cells are skipped without a gem.
            if (row < 0 || col < 0 || row >= rowcount || col >= colcount)
            {
                continue;
            }

            var cell = matrix [row] [col];

            if (! cell.enabled)
            {
                continue;
            }

            customFilledCells.Add (cell);

            GemData gem;

            // The kind is chosen in this order: bird, rune, timer bomb, otherwise a gem built from
            // the entry itself.
            if (customFillStruct.isBird)
            {
                gem = level.PopBirdForGenerationByColor (ColorLibrary.instance.GetItem (customFillStruct.color));
            }
            else if (customFillStruct.isRune)
            {
                gem = level.PopRuneForGenerationByID (customFillStruct.gem);
            }
            else if (customFillStruct.isTimerBomb)
            {
                gem = level.PopTimerBombForGenerationByColor (ColorLibrary.instance.GetItem (customFillStruct.color));
                hasTimerBombsStartPositions = true;
            }
            else
            {
                gem = new GemData ();
                gem.LoadFromCustomFillStruct (customFillStruct);
            }

            SetGemToCell (gem, cell);

            list.Add (gem);
        }
        
        // Only the cells left without a custom gem go to Generate, so a later Reset there leaves
        // the custom gems in place. Runes are placed by the generator only on free-generation
        // levels.
        autoGenerationCellList = cells.GetEnabledCellArray ().Except (customFilledCells).ToList ();

        if (autoGenerationCellList.Count > 0)
        {
            Generate ();
        }
        else
        {
            // Called to fill availableTurns for the fixed board.
            CheckHasMoves ();
            UpdateSpecialGemCounters ();
        }
    }

    public void TransformGem (GemData gem, GemLibItem targetLibItem, bool isVertical = false)
    {   
        var lib = GemLibrary.instance;
        
        // This test has to come before Transform, which replaces gem.libItem so that the timer
        // bomb could no longer be recognized.
        if (gem.libItem == lib.timerBombItem)
        {
            level.onTimerBombTransformedOut (gem);
        }

        gem.Transform (targetLibItem, isVertical);
    }

    /// <summary>
    /// The branches are exclusive, as UpdateSpecialGemCounters counts runes, so a guidable coin,
    /// clew or bird is not also counted as a rune.
    /// </summary>
    public void AddGem (GemData gem)
    {
        list.Add (gem);

        var lib = GemLibrary.instance;

        var item = gem.libItem;

        if (item == lib.coinItem)
        {
            this.coinCount ++;
        }
        else if (item == lib.clewItem)
        {
            this.clewCount ++;
        }
        else if (item == lib.birdItem)
        {
            this.birdCount ++;
        }
        else if (item != null && item.isGuidable)
        {
            this.runeCount ++;
        }
        else if (item == lib.timerBombItem)
        {
            this.timerBombCount ++;
        }
    }

    /// <summary>
    /// Follows the same branch order as AddGem, so a gem is taken off the same counter it was added
    /// to.
    /// </summary>
    public void RemoveGem (GemData gem)
    {   
        list.Remove (gem);

        var lib = GemLibrary.instance;

        var item = gem.libItem;

        if (item == lib.coinItem)
        {
            this.coinCount --;
        }
        else if (item == lib.clewItem)
        {
            this.clewCount --;
        }
        else if (item == lib.birdItem)
        {
            this.birdCount --;
        }
        else if (item.isGuidable)
        {
            this.runeCount --;
        }
        else if (item == lib.timerBombItem)
        {
            this.timerBombCount --;
        }
    }

    /// <summary>
    /// Collects the board gems that may move, skipping fettered and guidable ones, and swaps random
    /// pairs until a move exists. The number of swaps is capped. If the board already has a move,
    /// no swap is made and the callback gets true.
    /// </summary>
    public void StuporShuffle(System.Action<bool> callback)
    {
        var gemsList = new List <GemData> ();

        foreach (GemData gem in PlayPanel.gemViews.Keys)
        {
            if (gem.cell.hasFetter || gem.libItem.isGuidable) {
                continue;
            }

            gemsList.Add (gem);
        }

        ArrayHelper.Shuffle (gemsList);

        // For example, 64 cells allow at most 128 swaps.
        var loopcount = cells.cellCount * 2;

        while (loopcount > 0 && GetMoveCount (cells.rowCount, cells.colCount, cells.matrix) < 1)
        {
            loopcount --;

            SwapRandomCellGems (gemsList);
        }

        // loopcount is nonzero only when the loop ended because a move appeared; otherwise a final
        // count decides.
        callback.Invoke (loopcount != 0 || GetMoveCount (cells.rowCount, cells.colCount, cells.matrix) > 0);
    }

    /// <summary>
    /// Draws two gems from the list and swaps them, or recurses for a new pair when either is
    /// guidable or fettered or the colors match. Drawing the same gem twice fails the color test.
    /// </summary>
    private void SwapRandomCellGems (List <GemData> gemList)
    {
        var fst = gemList.GetRandomElement ();
        var sec = gemList.GetRandomElement ();

        if (fst.color == sec.color || fst.libItem.isGuidable || sec.libItem.isGuidable || fst.cell.hasFetter || sec.cell.hasFetter)
        {
            SwapRandomCellGems (gemList);
        }
        else
        {
            SwapCellGems (fst, sec);
        }
    }

    /// <summary>
    /// Swaps the cell links of two gems; isFixed and list are not touched.
    /// </summary>
    private void SwapCellGems(GemData gem1, GemData gem2)
    {
        var cell1 = gem1.cell;
        var cell2 = gem2.cell;

        cell1.gem = gem2;
        cell2.gem = gem1;
        gem1.cell = cell2;
        gem2.cell = cell1;
    }

    /// <summary>
    /// Each step either breaks the first movable triple by swapping it with a different-colored gem
    /// or, if no move exists, makes one random swap. It recurses until neither is needed or
    /// loopCount reaches zero.
    /// </summary>
    private void CheckGeneratedGems(int loopCount, int rowCount, int colCount, CellData[][] matrix, List<GemData> gemsList)
    {
        if (loopCount == 0)
        {
            return;
        }

        var  gemToSwitch = FindTripleMatchCenterGemInGame (rowCount, colCount, matrix);

        if (gemToSwitch != null)
        {
            SwapCellGems (gemToSwitch, FindDifferentColorGem(gemToSwitch, gemsList));

            CheckGeneratedGems (loopCount - 1, rowCount, colCount, matrix, gemsList);
        }
        else if (GetMoveCount (rowCount, colCount, matrix) == 0)
        {
            SwapRandomCellGems (gemsList);

            CheckGeneratedGems (loopCount - 1, rowCount, colCount, matrix, gemsList);
        }
    }

    public void RestoreFromSave (LevelDataSaver save)
    {
        Clear ();

        // Clear nulled levelLib, so it is read again from the level set by an earlier Load.
        levelLib = level.levelLib;

        this.runeCount = save.gems.runeCount;
        this.coinCount = save.gems.coinCount;
        this.clewCount = save.gems.clewCount;
        this.birdCount = save.gems.birdCount;
        this.timerBombCount = save.gems.timerBombCount;

        list.Clear();

        foreach (GemDataSaver gemSaver in save.gems.saveList)
        {
            var gemData = new GemData ();

            gemData.RestoreFromSave (gemSaver);

            // Each saved gem names its own cell, so gems are linked directly without generation.
            SetGemToCell (gemData, gemSaver.cell);

            list.Add (gemData);
        }
        
        // Rebuilds availableTurns for the restored board.
        CheckHasMoves();
    }

    /// <summary>
    /// Does not reset the counters or unlink gems from cells; Load and RestoreFromSave set the
    /// counters themselves.
    /// </summary>
    public void Clear()
    {
        list.Clear();

        levelLib = null;

        availableTurns.Clear();

        hasTimerBombsStartPositions = false;
    }

    /// <summary>
    /// Picks one entry recorded by the latest move scan: a special-combo pair or a [mustHave,
    /// needOne, base] pattern triple.
    /// </summary>
    public List<GemData> GetRandomTurnVariant()
    {
        return availableTurns.GetRandomElement();
    }

    public void Swap(GemData firstGem, GemData secondGem)
    {
        SwapCellGems(firstGem, secondGem);
    }
}
