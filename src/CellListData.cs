/*
 * Builds the level's board as a grid of CellData, links each cell to its neighbors and to its
 * paired portal cell, and answers board-wide queries such as start positions, the color bomb,
 * diagonal filling and quicksand spread. Load runs its steps in a fixed order: create cells, wire
 * neighbor links, load cell contents, then pair portals, because pairing reads the portal flags
 * that loading sets. Every cell is given OnCellShellRemoved, so a shell removed anywhere updates
 * the shared shellCount and reaches onShellCountChange. RestoreFromSave and Clear work on the
 * matrix that Load built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PFExtensions;

public class CellListData
{
	public delegate void ShellCountChangeDelegate(int count);
	/// <summary>
	/// Receives the number of shells removed so far, computed as totalShell - shellCount: with 5
	/// loaded shells, the first removal leaves shellCount at 4 and passes 1.
	/// </summary>
	public ShellCountChangeDelegate onShellCountChange;

	public CellListSpecialElementChecklist specialElementChecklist;
	public bool hasTimerBombsStartPositions = false;
	public bool quicksandModeLevel = false;
	public bool needCreateNewQuicksand = false;

	/// <summary>
	/// Set from shellCount at the end of LoadCells; neither RestoreFromSave nor Clear changes it.
	/// </summary>
	public int totalShell;

	public CellListData()
	{
		list = new List<CellData>();
	}

	public int rowCount { get; private set; }
	public int colCount { get; private set; }
	public int cellCount { get; private set; }

	public CellData[][] matrix { get; private set; }
	public List<CellData> list { get; private set; }

	public int shellCount { get; private set; }
	/// <summary>
	/// Load appends to list, which only Clear and RestoreFromSave empty, so loading another level
	/// needs Clear first. Within this class, only LoadCells sets quicksandModeLevel and
	/// hasTimerBombsStartPositions to true, and only Clear resets them.
	/// </summary>
	public void Load(LevelLibItem level)
	{
		shellCount = 0;
		rowCount = level.rowCount;
		colCount = level.colCount;
		cellCount = rowCount * colCount;
		matrix = new CellData[rowCount][];
		CreateCells();
		SetupCellsLinks();
		LoadCells(level);
		SetupPortalCellsLinks();
		specialElementChecklist = new CellListSpecialElementChecklist(list);
	}

	private void CreateCells()
	{
		for (int i = 0; i < rowCount; i++)
		{
			List<CellData> row = new List<CellData>();
			for (int j = 0; j < colCount; j++)
			{
				var data = new CellData(i, j, this.OnCellShellRemoved);
				// list is filled row by row, so the cell at row r, column c sits at index r *
				// colCount + c until RestoreFromSave rebuilds the list.
				row.Add(data); list.Add(data);
			}
			matrix[i] = row.ToArray();
		}
	}
	
	private void OnCellShellRemoved(CellData cell)
	{
		shellCount--;
		if (onShellCountChange != null)
		{
			onShellCountChange(totalShell - shellCount);
		}
	}
	
	/// <summary>
	/// Row 0 is the top row, since topCell is taken from row i - 1. Links past the grid edge stay
	/// unset: in a 3 x 3 grid, corner (0,0) gets only rightCell, bottomCell and bottomRightCell,
	/// while center (1,1) gets all eight.
	/// </summary>
	private void SetupCellsLinks()
	{
		for (int i = 0; i < rowCount; i++)
		{
			var row = matrix[i];
			for (int j = 0; j < colCount; j++)
			{
				var cell = row[j];
				if (j > 0)
				{
					cell.leftCell = row[j - 1];
					if (i > 0) 
					{
						cell.topLeftCell = matrix[i - 1][j - 1];
					}
					if (i + 1 < rowCount) 
					{
						cell.bottomLeftCell = matrix[i + 1][j - 1];
					}
				}
				if (j + 1 < colCount)
				{
					cell.rightCell = row[j + 1];
					if (i > 0) 
					{
						cell.topRightCell = matrix[i - 1][j + 1];
					}
					if (i + 1 < rowCount) 
					{
						cell.bottomRightCell = matrix[i + 1][j + 1];
					}
				}
				if (i > 0)
				{
					cell.topCell = matrix[i - 1][j];
				}
				if (i + 1 < rowCount)
				{
					cell.bottomCell = matrix[i + 1][j];
				}
			}
		}
	}

	/// <summary>
	/// Only cells listed in level.cells are loaded; the others keep the state their constructor
	/// gave them. Coordinates outside rowCount or colCount throw on the matrix index.
	/// </summary>
	private void LoadCells(LevelLibItem level)
	{
		foreach (var cellStruct in level.cells)
		{
			var cell = matrix[cellStruct.row][cellStruct.col];
			cell.Load(cellStruct);
			if (cell.shell != null)
			{
				shellCount++;
			}
			if(!quicksandModeLevel && cell.hasQuicksand)
			{
				quicksandModeLevel = true;
			}
			if (cell.hasTimerBombStartPosition)
			{
				hasTimerBombsStartPositions = true;
			}
		}
		totalShell = shellCount;
	}

	/// <summary>
	/// A portal without input gets the input portal with the same portalID as topPortalCell, and an
	/// input portal gets the matching non-input one as bottomPortalCell. When several cells match,
	/// the first in list order wins; a portal with no partner gets null.
	/// </summary>
	private void SetupPortalCellsLinks()
	{
		foreach (var cell in list)
		{
			if (cell.hasPortal && !cell.hasPortalInput)
			{
				cell.topPortalCell = this.FindPortalSourceCellForFallOut(cell);
			}
			if (cell.hasPortal && cell.hasPortalInput)
			{
				cell.bottomPortalCell = this.FindPortalReceiverCellForFallIn(cell);
			}
		}
	}

	private CellData FindPortalSourceCellForFallOut(CellData target)
	{
		foreach (var cell in list)
		{
			if (cell.hasPortal && cell.hasPortalInput && cell.portalID == target.portalID)
			{
				return cell;
			}
		}
		return null;
	}

	private CellData FindPortalReceiverCellForFallIn(CellData target)
	{
		foreach (var cell in list)
		{
			if (cell.hasPortal && !cell.hasPortalInput && cell.portalID == target.portalID)
			{
				return cell;
			}
		}
		return null;
	}

	public bool hasMovableGarbageStartPosition
	{
		get
		{
			foreach (var cell in list)
			{
				if (cell.hasMovableGarbageStartPosition)
				{
					return true;
				}
			}
			return false;
		}
	}

	public List<CellData> GetMovableGarbageStartPositions()
	{
		var result = new List<CellData>();
		foreach (var cell in list)
		{
			if (cell.hasMovableGarbageStartPosition)
			{
				result.Add(cell);
			}
		}
		return result;
	}

	/// <summary>
	/// Diagonal filling is refused for the top row, a block or quicksand. It is allowed for a
	/// portal without input or for a cell under a portal input. Otherwise it is refused only when
	/// the cell above passes gems straight down and TestCellHasSource finds supply above it, so
	/// diagonals feed only cells that vertical falling cannot reach. topCell is non-null here
	/// because row 0 returned early.
	/// </summary>
	public bool IsAllowsFallInDiagonal(CellData cell)
	{
		if (cell.row == 0 || cell.block != null || cell.hasQuicksand)
		{
			return false;
		}
		if (cell.hasPortal && !cell.hasPortalInput)
		{
			return true;
		}
		var topCell = cell.topCell;
		if (topCell.hasPortalInput)
		{
			return true;
		}
		if(topCell.IsAllowsVerticalFallOut() && this.TestCellHasSource(topCell))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Compares libItem by reference with colorBombItem and returns the first match in list order,
	/// or null.
	/// </summary>
	public CellData FindColorBombCell()
	{
		foreach (var cell in list)
		{
			if (cell.gem != null && cell.gem.libItem == GemLibrary.instance.colorBombItem)
			{
				return cell;
			}
		}
		return null;
	}

	public List<CellData> GetEnabledCellArray()
	{
		var enabledList = new List<CellData>();
		foreach (var cell in list)
		{
			if(cell.enabled && cell.block == null && !cell.hasQuicksand)
			{
				enabledList.Add(cell);
			}
		}
		return enabledList;
	}

	/// <summary>
	/// Searches upward for anything that can supply a gem. An enabled cell with a generator, a gem
	/// or a portal without input counts at once. Otherwise, the top row ends the search, and a
	/// portal input directly above cuts it off. Next the cell above is tried if it lets gems fall
	/// vertically; after that, only for an enabled cell, the two upper diagonals are tried. Each
	/// recursive call moves up one row, so the depth is at most the row index. Example: an enabled
	/// generator at (0,1), with vertical-passing cells at (1,1) and (2,1), makes the call for (2,1)
	/// recurse twice and return true.
	/// </summary>
	private bool TestCellHasSource(CellData cell)
	{
		if(cell.enabled)
		{
			if (cell.hasGenerator || cell.gem != null || (cell.hasPortal && !cell.hasPortalInput))
			{
				return true;
			}
		}

		if (cell.row == 0)
		{
			return false;
		}

		// simple method in cascade
		var topCell = cell.topCell;
		if(topCell.hasPortalInput)
		{
			return false;
		}
		if(topCell.IsAllowsVerticalFallOut() && this.TestCellHasSource(topCell))
		{
			return true;
		}
		if(cell.enabled)
		{
			var topLeftCell = cell.topLeftCell;
			if(topLeftCell != null && topLeftCell.enabled && topLeftCell.IsAllowsDiagonalFallOut() && this.TestCellHasSource(topLeftCell))
			{
				return true;
			}
			var topRightCell = cell.topRightCell;
			if(topRightCell != null && topRightCell.enabled && topRightCell.IsAllowsDiagonalFallOut() && this.TestCellHasSource(topRightCell))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Offers a cell for quicksand to spread into only while needCreateNewQuicksand is set and some
	/// quicksand exists. When no neighbor qualifies, the flag is cleared, so later calls return
	/// null until it is set again. On success the flag stays set and nothing is placed here.
	/// </summary>
	public CellData GetQuicksandGrowth()
	{
		var presentQuicksandCells = new List<CellData>();
		foreach(var cell in this.list)
		{
			if(cell.hasQuicksand)
			{
				presentQuicksandCells.Add(cell);
			}
		}
		if(needCreateNewQuicksand && presentQuicksandCells.Count > 0)
		{
			var resultCell = GetNewQuicksandCell(presentQuicksandCells);
			if(resultCell != null)
			{
				return resultCell;
			}
			else
			{
				needCreateNewQuicksand = false;
			}
		}
		return null;
	}

	/// <summary>
	/// Neighbors holding the simple gem are preferred; other qualifying neighbors are used only
	/// when no preferred one exists. A neighbor next to two quicksand cells is added twice,
	/// doubling its chance. Returns null when both lists are empty.
	/// </summary>
	private CellData GetNewQuicksandCell(List<CellData> presentQuicksandCells)
	{
		CellData resultCell = null;
		var preferredCells = new List<CellData>();
		var secondaryCells = new List<CellData>();
		foreach (var cell in presentQuicksandCells)
		{
			foreach (var neighborCell in this.GetNeighborAllowedForQuicksandCells(cell))
			{
				if (neighborCell.gem.libItem != GemLibrary.instance.simpleItem)
				{
					secondaryCells.Add(neighborCell);
					continue;
				}
				preferredCells.Add(neighborCell);
			}
		}

		if (preferredCells.Count > 0)
		{
			resultCell = preferredCells.GetRandomElement();
		}
		else if (secondaryCells.Count > 0)
		{
			resultCell = secondaryCells.GetRandomElement();

		}
		return resultCell;
	}

	private List<CellData> GetNeighborAllowedForQuicksandCells(CellData cell)
	{
		// The null test comes first because edge cells lack some neighbors, and the gem != null
		// test guards the libItem read.
		Func<CellData, bool> CheckCellAllowed = c => c != null
							&& c.enabled
							&& c.gem != null
							&& !c.hasFetter
							&& c.block == null
							&& !c.hasQuicksand
							&& !c.gem.libItem.isGuidable
							&& !c.hasMovableGarbageGem
							&& !c.hasAntilineGarbageGem
							&& !c.hasBirdGem
							&& !c.hasTimerBomb;

		var listResult = new List<CellData>();
		var leftCell = cell.leftCell;
		var rightCell = cell.rightCell;
		var topCell = cell.topCell;
		var bottomCell = cell.bottomCell;

		// Only the four orthogonal neighbors are considered, so quicksand never spreads
		// diagonally.
		var templist = new List<CellData>() { leftCell, rightCell, topCell, bottomCell, };
		foreach(var item in templist)
		{
			if (CheckCellAllowed(item))
			{
				listResult.Add(item);
			}
		}
		return listResult;
	}

	public bool hasShell
	{
		get
		{
			return shellCount > 0;
		}
	}

	public bool hasAntilineGarbageStartPosition
	{
		get
		{
			foreach (var cell in list)
			{
				if (cell.hasAntilineGarbageStartPosition)
				{
					return true;
				}
			}
			return false;
		}
	}

	public List<CellData> GetAntilineGarbageStartPositions()
	{
		var result = new List<CellData>();
		foreach (var cell in list)
		{
			if (cell.hasAntilineGarbageStartPosition)
			{
				result.Add(cell);
			}
		}
		return result;
	}

	public List<CellData> GetBirdStartPosition()
	{
		var result = new List<CellData>();
		foreach (var cell in list)
		{
			if (cell.hasBirdStartPosition)
			{
				result.Add(cell);
			}
		}
		return result;
	}

	/// <summary>
	/// Reuses the cell objects already in matrix, so neighbor and portal links survive. list is
	/// rebuilt in saved order and holds only the saved cells. totalShell is kept, so
	/// onShellCountChange still counts removals against the loaded total.
	/// </summary>
	public void RestoreFromSave(LevelDataSaver save)
	{
		shellCount = save.cells.shellCount;
		list.Clear();
		foreach (var cellSave in save.cells.savedList)
		{
			var cellData = matrix[cellSave.row][cellSave.col];
			cellData.RestoreFromSave(cellSave);
			list.Add(cellData);
		}
	}

	/// <summary>
	/// specialElementChecklist must already exist, so Clear needs a prior Load. shellCount and
	/// totalShell are not reset here.
	/// </summary>
	public void Clear()
	{
		matrix = new CellData[0][];
		list.Clear();
		cellCount = 0;
		rowCount = 0;
		colCount = 0;
		specialElementChecklist.Clear();
		hasTimerBombsStartPositions = false;
		quicksandModeLevel = false;
		needCreateNewQuicksand = false;
	}
}
