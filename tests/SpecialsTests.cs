using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Specials made by lines of four and five and fired, and the board's pieces, on boards laid out by the level data with no generator.</summary>
public class SpecialsTests : GameTest
{
	private GameHost host;

	/// <summary>A level of the rows given, one colour digit a cell, with a colour goal it will not reach.</summary>
	private LevelData Start(params string[] rows)
	{
		return Start(rows.Select(row => string.Join(",", row.Select(c => "[]"))).ToArray(), rows);
	}

	/// <summary>The same with the cells of each row of the field given, a '.' for a cell without a gem, a letter for a line (a of colour 1, b of 2 ...).</summary>
	private LevelData Start(string[] cells, string[] rows)
	{
		host = StartGame();
		string fill = string.Join(",", rows.SelectMany((row, r) => row.Select((c, col) => c == '.' ? null : "[" + r + "," + col + "," + (char.IsLetter(c) ? (c - 'a' + 1) + ",2" : c.ToString()) + "]")).Where(c => c != null));
		string field = string.Join(",", cells.Select(row => "[" + row + "]"));
		GlobalSceneManager.instance.ShowLevel(new LevelLibItem(JToken.Parse("{id: 99, dotID: 99, restriction: {type: 'TURNS', count: 10}, gradingPoints: [100, 200, 300], colors: [1, 2, 3, 4, 5], conditions: [[1, 0, [[1, 50]]]], field: [" + field + "], customFillColors: [" + fill + "]}")), new List<int>());
		host.Execute("wait 4");
		return LevelScene.levelData;
	}

	private void Swap(CellData cell, CellData other)
	{
		host.Execute("drag " + Point(cell) + " " + Point(other));
		Settle();
	}

	/// <summary>The whip on a cell: the button, then a touch.</summary>
	private void Whip(CellData cell)
	{
		UserData.instance.AddBoost(BoostLibrary.ID_WHIP, 1);
		host.Execute("click whipBtn");
		host.Execute("touch " + Point(cell));
		Settle();
	}

	private void Settle()
	{
		for (int i = 0; i < 12; i++)
			host.Execute("wait 2");
		Assert.Empty(Engine.exceptions);
	}

	private static string Colors(LevelData level)
	{
		return string.Join("/", level.cells.matrix.Select(row => string.Concat(row.Select(c => c.gem == null ? "." : c.gem.libItem == GemLibrary.instance.simpleItem ? c.gem.color.id.ToString() : "*"))));
	}

	[Fact]
	public void FourInARowMakeALineThatClearsItsRow()
	{
		LevelData level = Start("23145", "11213", "34524", "45352", "55251");
		CellData[][] m = level.cells.matrix;
		GemData moved = m[0][2].gem;
		Swap(m[0][2], m[1][2]);
		Assert.Same(moved, m[1][2].gem);
		Assert.Same(GemLibrary.instance.lineItem, moved.libItem);
		Assert.False(moved.isVertical);
		Assert.IsType<LineGemViewState>(PlayPanel.gemViews[moved].State);
		Assert.Equal(120, level.score);
		Assert.Equal("..2.5/23*43/34524/45352/55251", Colors(level));

		Whip(m[1][2]);
		Assert.Equal("...../..2.5/34524/45352/55251", Colors(level));
		Assert.Equal(0, UserData.instance.boosts[BoostLibrary.ID_WHIP]);
		Assert.Equal(9, level.turnLeftCount);
	}

	[Fact]
	public void LinesAcrossAndDownMakeABombThatGoesOffTwice()
	{
		LevelData level = Start("23245", "34135", "11233", "45142", "23152");
		CellData[][] m = level.cells.matrix;
		GemData moved = m[1][2].gem;
		Swap(m[1][2], m[2][2]);
		Assert.Same(GemLibrary.instance.bombItem, moved.libItem);
		Assert.Equal(1, moved.blowRadius);
		Assert.NotNull(moved.cell);
		int count = level.gems.list.Count;

		// The first trigger blows the cells round it and leaves it in its second state; once the
		// board has fallen it goes off again and is gone.
		Whip(moved.cell);
		Assert.Null(moved.cell);
		Assert.True(count - level.gems.list.Count >= 9, Colors(level));
	}

	[Fact]
	public void FiveInARowMakeAColourBombThatClearsTheColourItIsSwappedWith()
	{
		LevelData level = Start("23145", "11211", "34524", "45352", "52251");
		CellData[][] m = level.cells.matrix;
		GemData moved = m[0][2].gem;
		Swap(m[0][2], m[1][2]);
		Assert.Same(GemLibrary.instance.colorBombItem, moved.libItem);
		Assert.Null(moved.color);
		Assert.Equal("..2../23*45/34524/45352/52251", Colors(level));

		Swap(m[1][2], m[2][2]);
		Assert.Null(moved.cell);
		Assert.DoesNotContain(level.gems.list, gem => gem.color != null && gem.color.id == 5);
		Assert.Equal(8, level.turnLeftCount);
	}

	/// <summary>
	/// A gem comes out of the output portal from above its input portal; under a block a cell is fed
	/// from the cell above on its left, and that one from the right.
	/// </summary>
	[Fact]
	public void GemsFallThroughPortalsAndDiagonallyPastBlocks()
	{
		LevelData level = Start(new[] { "[],[],[],[],[]", "{portal: {id: 1, isInput: true}},[14],[],[],[]", "[],[],[],{portal: {id: 1}},[]", "[],[],[],[],[]" },
			new[] { "12341", "2.451", "34512", "45121" });
		CellData[][] m = level.cells.matrix;
		GemData inPortal = m[1][0].gem, corner = m[0][0].gem, topRight = m[0][1].gem;
		Whip(m[2][3]);
		Assert.Same(inPortal, m[2][3].gem);
		Assert.Same(corner, m[1][0].gem);
		Assert.Null(m[0][0].gem);

		Whip(m[2][1]);
		Assert.NotNull(m[1][1].block);
		Assert.Same(corner, m[2][1].gem);
		Assert.Same(topRight, m[1][0].gem);
		Assert.Null(m[0][1].gem);
	}

	/// <summary>A line in a fetter beside another line is no move: the board the whip leaves with no other move is shuffled.</summary>
	[Fact]
	public void AFetteredSpecialBesideItsPartnerIsNoMoveSoTheStuckBoardIsShuffled()
	{
		LevelData level = Start(new[] { "[3],[],[],[]", "[],[],[],[]", "[],[],[],[]", "[],[],[],[]" }, new[] { "ab34", "3451", "5123", "2345" });
		CellData[][] m = level.cells.matrix;
		GemData fettered = m[0][0].gem;
		Whip(m[3][3]);
		Assert.NotEqual("**3./3454/5121/2343", Colors(level));
		Assert.Same(fettered, m[0][0].gem);
	}

	/// <summary>A turn that clears no quicksand lets it grow over a gem beside it; a gem blown beside quicksand clears it.</summary>
	[Fact]
	public void QuicksandGrowsOnATurnThatClearsNoneAndAGemBlownBesideItClearsIt()
	{
		LevelData level = Start(new[] { "[],[],[],[]", "[],[],[],[]", "[],[],[],[]", "[],[],[],[4]" }, new[] { "1234", "2345", "3112", "154." });
		CellData[][] m = level.cells.matrix;
		Swap(m[3][0], m[2][0]);
		Assert.Equal(9, level.turnLeftCount);
		CellData grown = level.cells.list.Single(c => c.hasQuicksand && c != m[3][3]);
		Assert.Contains(grown, new[] { m[2][3], m[3][2] });
		Assert.Null(grown.gem);
		Assert.DoesNotContain(level.gems.list, gem => gem.cell == grown);

		Whip(m[2][2]);
		Assert.False(grown.hasQuicksand);
		Assert.NotNull(grown.gem);
		Assert.True(m[3][3].hasQuicksand);
	}
}
