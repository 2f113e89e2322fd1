using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A level of each goal type won through play by swaps read off the board, its goal counted in the HUD.</summary>
public class GoalsTests : GameTest
{
	private GameHost host;

	/// <summary>Each swap of neighbours: what it lines up, pieces of the goal ten times, gems under a rune five times, a rune brought down twenty more.</summary>
	private static int Value(LevelData level, CellData cell, CellData other)
	{
		level.gems.Swap(cell.gem, other.gem);
		int value = 0;
		foreach (CellData c in new[] { cell, other })
		{
			GemData gem = c.gem;
			if (gem.color == null || !gem.libItem.isColored)
				continue;
			List<CellData> hor = Run(c, 0, -1).Concat(Run(c, 0, 1)).ToList(), ver = Run(c, -1, 0).Concat(Run(c, 1, 0)).ToList();
			foreach (CellData lined in (hor.Count >= 2 ? hor : new List<CellData>()).Concat(ver.Count >= 2 ? ver : new List<CellData>()).Append(hor.Count >= 2 || ver.Count >= 2 ? c : null).Where(x => x != null))
				value += lined.gem.libItem != GemLibrary.instance.simpleItem || lined.shell != null ? 10 : level.cells.list.Exists(r => r.gem != null && r.gem.libItem.isGuidable && r.col == lined.col && r.row < lined.row) ? 5 : 1;
		}
		if (value > 0 && other.gem.libItem.isGuidable && other.row > cell.row)
			value += 20;
		level.gems.Swap(cell.gem, other.gem);
		return value;
	}

	private static IEnumerable<CellData> Run(CellData cell, int rowDelta, int colDelta)
	{
		for (CellData next = cell.GetAdjacentCell(rowDelta, colDelta); next != null && next.gem != null && next.gem.color == cell.gem.color && next.gem.libItem.isColored; next = next.GetAdjacentCell(rowDelta, colDelta))
			yield return next;
	}

	[Theory]
	[InlineData(9)]
	[InlineData(11)]
	[InlineData(12)]
	[InlineData(13)]
	[InlineData(14)]
	public void ALevelOfEachGoalTypeIsWonByPlay(int id)
	{
		host = StartGame();
		GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.GetItem(id), new List<int>());
		host.Execute("wait 4");
		LevelData level = LevelScene.levelData;
		Assert.False(level.TestVictory(0));
		Assert.Matches("hud/conditionsPanel/conditionItem.*/completeSprite .*ico_cross", host.Execute("screen"));
		HashSet<CellData> undone = new HashSet<CellData>();
		while (!LevelScene.playDone)
		{
			int turns = level.turnLeftCount;
			Assert.True(level.turnLeftCount > 0, "out of turns at score " + level.score);
			CellData[] swap = level.cells.list.SelectMany(c => new[] { c.rightCell, c.bottomCell }.Where(o => o != null && c.TestAllowsSwapOutGem() && o.TestAllowsSwapOutGem()).Select(o => new[] { c, o })).Where(s => !undone.Contains(s[0]) || !undone.Contains(s[1]))
				.OrderByDescending(s => Value(level, s[0], s[1])).First();
			host.Execute("drag " + Point(swap[0]) + " " + Point(swap[1]));
			host.Execute("wait 6");
			Assert.Empty(Engine.exceptions);
			// A swap the game undid (a line it does not take) is not tried again until a turn is made.
			if (level.turnLeftCount == turns && undone.Add(swap[0]) | undone.Add(swap[1]))
				continue;
			Assert.NotEqual(turns, level.turnLeftCount);
			undone.Clear();
		}
		host.Execute("wait 2");
		string screen = host.Execute("screen");
		Assert.Contains("LevelWinWindow", screen);
		Assert.True(level.TestVictory(0));
		// The HUD's goal was counted up to done as play went.
		Assert.Matches("hud/conditionsPanel/conditionItem.*/completeSprite .*ico_check", screen);
	}
}
