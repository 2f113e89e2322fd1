using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Starting a level from the map, playing it by swaps read off the board, winning and losing it.</summary>
public class PlayTests : GameTest
{
	private GameHost host;

	/// <summary>Levels 1-7 passed, level 8 opened from the map and played from its start window.</summary>
	private LevelData StartLevel8()
	{
		host = StartGame();
		for (int id = 1; id <= 7; id++)
			UserData.instance.levelStatistics.AddCompletionResult(LevelLibrary.instance.GetItem(id), 1000);
		host.Execute("click playBtn");
		host.Execute("wait 3");
		host.Execute("click level_8");
		host.Execute("wait 2");
		string screen = host.Execute("screen");
		Assert.EndsWith("[UISprite: digit_8]", Line(screen, "StartLevelWindow/levelId/levelId/digit0"));
		Assert.Contains("[UILabel: 1500]", screen);
		Assert.Contains("[UILabel: 25]", screen);
		host.Execute("click MapScene(Clone)/UI Root/StartLevelWindow/mainPartButtonsController/playBtn");
		host.Execute("wait 4");
		Assert.True(GlobalSceneManager.instance.IsLevelScene());
		return LevelScene.levelData;
	}

	/// <summary>The level of that id shown straight away, with no start boosts.</summary>
	private LevelData StartLevel(int id)
	{
		host = StartGame();
		GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.GetItem(id), new List<int>());
		host.Execute("wait 4");
		return LevelScene.levelData;
	}

	/// <summary>Drags one gem onto the other, or touches one and then the other, and waits until the board is still.</summary>
	private void Swap(CellData cell, CellData other, bool drag = true)
	{
		if (drag)
			host.Execute("drag " + Point(cell) + " " + Point(other));
		else
		{
			host.Execute("touch " + Point(cell));
			host.Execute("touch " + Point(other));
		}
		// Still: the same gems, each on its cell, half a second apart.
		for (string before = null, now = Board(); now == null || now != before; before = now, now = Board())
			host.Execute("wait 0.5");
		Assert.Empty(Engine.exceptions);
	}

	private static string Line(string screen, string path)
	{
		return screen.Split('\n').First(line => line.Contains(path + " ")).TrimEnd();
	}

	/// <summary>The gems by cell, or null while a gem is not on its cell.</summary>
	private static string Board()
	{
		List<string> board = new List<string>();
		foreach (CellData cell in LevelScene.levelData.cells.list.Where(c => c.enabled))
		{
			if (cell.gem != null && PlayPanel.gemViews[cell.gem].transform.localPosition != new Vector3(cell.col * 64, -cell.row * 64))
				return null;
			board.Add(cell.gem == null ? "_" : cell.gem.GetHashCode().ToString());
		}
		return string.Join(" ", board);
	}

	/// <summary>Each swap of neighbours with the gems it lines up, the wanted colours counting ten each; most first.</summary>
	private static List<KeyValuePair<int, CellData[]>> Swaps(LevelData level, params int[] wanted)
	{
		List<KeyValuePair<int, CellData[]>> swaps = new List<KeyValuePair<int, CellData[]>>();
		foreach (CellData cell in level.cells.list)
		{
			foreach (CellData other in new[] { cell.rightCell, cell.bottomCell })
			{
				if (other == null || !cell.TestAllowsSwapOutGem() || !other.TestAllowsSwapOutGem())
					continue;
				level.gems.Swap(cell.gem, other.gem);
				int value = Lined(cell, wanted) + Lined(other, wanted);
				level.gems.Swap(cell.gem, other.gem);
				swaps.Add(new KeyValuePair<int, CellData[]>(value, new[] { cell, other }));
			}
		}
		return swaps.OrderByDescending(s => s.Key).ToList();
	}

	private static int Lined(CellData cell, int[] wanted)
	{
		if (cell.gem.color == null || !cell.gem.libItem.isColored)
			return 0;
		int hor = 1 + Run(cell, 0, -1) + Run(cell, 0, 1);
		int ver = 1 + Run(cell, -1, 0) + Run(cell, 1, 0);
		int count = (hor >= 3 ? hor : 0) + (ver >= 3 ? ver : 0);
		return wanted.Contains(cell.gem.color.id) ? count * 10 : count;
	}

	private static int Run(CellData cell, int rowDelta, int colDelta)
	{
		int count = 0;
		for (CellData next = cell.GetAdjacentCell(rowDelta, colDelta); next != null && next.gem != null && next.gem.color == cell.gem.color && next.gem.libItem.isColored; next = next.GetAdjacentCell(rowDelta, colDelta))
			count++;
		return count;
	}

	[Fact]
	public void Level8IsWonBySwapsAndUnlocksTheNextLevel()
	{
		LevelData level = StartLevel8();
		while (!LevelScene.playDone)
		{
			int turns = level.turnLeftCount;
			Assert.True(turns > 0, "out of turns at score " + level.score);
			CellData[] swap = Swaps(level, 1, 4).First(s => s.Key > 0).Value;
			Swap(swap[0], swap[1]);
			Assert.Equal(turns - 1, level.turnLeftCount);
		}
		host.Execute("wait 2");
		string screen = host.Execute("screen");
		Assert.EndsWith("[UISprite: digit_8]", Line(screen, "LevelWinWindow/levelId/levelId/digit0"));
		// Only the earned stars show, one here, and the fading part's buttons not at all.
		Assert.Equal(new[] { 1, 1 }, new[] { level.levelLib.GetCompleteStarsCount(level.score), screen.Split("[UISprite: ico_star_full_182x182-04]").Length - 1 });
		Assert.DoesNotContain("fadingPartButtonsController/", screen);
		Assert.True(level.TestColorConditionComplete() && level.score >= 1500);
		Assert.True(LevelScene.IsItFirstWinForCurrentLevel);
		Assert.Equal(9, UserData.instance.levelStatistics.currentLevel);
		Assert.Equal(level.levelLib.GetCompleteStarsCount(level.score), UserData.instance.levelStatistics.GetStatistics(8).bestStarCount);

		host.Execute("click LevelScene(Clone)/UI Root/LevelWinWindow/mainPartButtonsController/nextLevelBtn");
		host.Execute("wait 2");
		Assert.EndsWith("[UISprite: digit_9]", Line(host.Execute("screen"), "StartLevelWindow/levelId/levelId/digit0"));
	}

	[Fact]
	public void NextLevelAfterTheRatingLevelsWinAsksForARatingOverItsStartWindow()
	{
		LevelData level = StartLevel(Controls.instance.rateTriggerLevel);
		WindowsManager.instance.ShowLevelWin(level, LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, level.levelLib.dotID + 1));
		host.Execute("wait 2");
		host.Execute("click LevelScene(Clone)/UI Root/LevelWinWindow/mainPartButtonsController/nextLevelBtn");
		host.Execute("wait 2");
		string screen = host.Execute("screen");
		Assert.True(GlobalSceneManager.instance.IsLevelScene());
		Assert.Contains("LevelScene(Clone)/UI Root/StartLevelWindow ", screen);
		Assert.Contains("LevelScene(Clone)/UI Root/RateAppWindow ", screen);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ASwapThatMakesNoLineIsUndoneAndCostsNoTurn()
	{
		LevelData level = StartLevel8();
		CellData[] swap = Swaps(level).Last(s => s.Key == 0).Value;
		GemData gem = swap[0].gem, other = swap[1].gem;
		host.Execute("touch " + Point(swap[0]));
		host.Execute("touch " + Point(swap[1]));
		host.Execute("wait 0.1");
		// The swap is played: the gem is on its way to the other cell before it goes back.
		Assert.NotEqual(new Vector3(swap[0].col * 64, -swap[0].row * 64), PlayPanel.gemViews[gem].transform.localPosition);
		host.Execute("wait 1");

		Assert.Same(gem, swap[0].gem);
		Assert.Same(other, swap[1].gem);
		Assert.Equal(new Vector3(swap[0].col * 64, -swap[0].row * 64), PlayPanel.gemViews[gem].transform.localPosition);
		Assert.Equal(25, level.turnLeftCount);
		Assert.Equal(0, level.score);
	}

	[Fact]
	public void OutOfTurnsTheExtraMovesOfferThenTheFailWindowTakesALifeAndReplayRestarts()
	{
		LevelData level = StartLevel8();
		level.DecrementTurnCount(level.turnLeftCount - 1);
		int lives = UserData.instance.life.count;
		CellData[] swap = Swaps(level)[0].Value;
		Swap(swap[0], swap[1]);
		Assert.Contains("AdditionalMovesWindow/uiNormal/viewNormal/buyBtn", host.Execute("screen"));

		host.Execute("click closeBtn");
		host.Execute("wait 2");
		string screen = host.Execute("screen");
		Assert.EndsWith("[UISprite: digit_8]", Line(screen, "LevelFailWindow/levelIdTitle/digit0"));
		Assert.DoesNotContain("AdditionalMovesWindow", screen);
		Assert.True(LevelScene.playDone);
		Assert.Equal(lives - 1, UserData.instance.life.count);

		host.Execute("click replayBtn");
		host.Execute("wait 4");
		Assert.NotSame(level, LevelScene.levelData);
		Assert.Equal(8, LevelScene.levelData.levelLib.id);
		Assert.Equal(25, LevelScene.levelData.turnLeftCount);
		Assert.False(LevelScene.playDone);
		Assert.DoesNotContain("LevelFailWindow", host.Execute("screen"));
	}

	[Fact]
	public void OutOfTurnsBoughtMovesPlayOn()
	{
		LevelData level = StartLevel8();
		UserData.instance.money.AddCount("currency2", 20);
		level.DecrementTurnCount(level.turnLeftCount - 1);
		CellData[] swap = Swaps(level)[0].Value;
		Swap(swap[0], swap[1]);
		Assert.Contains("viewNormal/buyCountLabel (-50, 202) [UILabel: 9]", host.Execute("screen"));
		host.Execute("click LevelScene(Clone)/UI Root/AdditionalMovesWindow/uiNormal/viewNormal/buyBtn");
		host.Execute("wait 2");
		Assert.DoesNotContain("AdditionalMovesWindow", host.Execute("screen"));
		Assert.Equal(11, UserData.instance.money.GetCount("currency2"));
		Assert.Equal(5, level.turnLeftCount);
		Assert.Equal(5, Controls.instance.restrictionFailedBoostPriceDelta);
		swap = Swaps(level)[0].Value;
		Swap(swap[0], swap[1]);
		Assert.Equal(4, level.turnLeftCount);
	}

	/// <summary>
	/// Level 14: a timer bomb runs out, the reload is short of currency, so the bank; paid there, the
	/// reopened offer's buy winds the bombs back.
	/// </summary>
	[Fact]
	public void BombReloadBoughtAfterTheBankWindsTheBombsBack()
	{
		LevelData level = StartLevel(14);
		List<GemData> bombs = level.gems.list.FindAll(gem => gem.turnsTillExplosion > 0);
		Assert.NotEmpty(bombs);
		bombs.ForEach(gem => gem.turnsTillExplosion = 1);
		CellData[] swap = Swaps(level).First(s => s.Value.All(c => !bombs.Contains(c.gem))).Value;
		Swap(swap[0], swap[1]);
		Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
		try
		{
			host.Execute("click LevelScene(Clone)/UI Root/AdditionalMovesWindow/uiNormal/viewNormal/buyBtn");
			host.Execute("wait 1");
			BillingService.PayNextPurchase();
			host.Execute("click WindowBankItem(Clone)");
			host.Execute("wait 2");
			// Online and not signed in, the offer comes back in its sign-in layout.
			host.Execute("click LevelScene(Clone)/UI Root/AdditionalMovesWindow/uiNoAuth/viewNoAuth/buyBtn");
			host.Execute("wait 2");
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
		}
		Assert.DoesNotContain("AdditionalMovesWindow", host.Execute("screen"));
		Assert.All(bombs, gem => Assert.Equal(level.levelLib.timerBombTurnsCount, gem.turnsTillExplosion));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// A 4x4 board laid out by the level data: a generator on the top left, a hole below the second
	/// gem of the top row. Swapping (2,2) and (3,2) lines up row 2 in red.
	/// </summary>
	[Fact]
	public void ALineGoesForItsScoreAndGemsFallThroughHolesAndComeFromGenerators()
	{
		host = StartGame();
		GlobalSceneManager.instance.ShowLevel(new LevelLibItem(JToken.Parse(@"{id: 99, dotID: 99,
			restriction: {type: 'TURNS', count: 10}, gradingPoints: [100, 200, 300], colors: [1, 2, 3, 4, 5],
			conditions: [[1, 0, [[1, 5]]]], field: [[[1], [], [], []], [[], null, [], []], [[], [], [], []], [[], [], [], []]],
			customFillColors: [[0, 0, 2], [0, 1, 3], [0, 2, 4], [0, 3, 1], [1, 0, 3], [1, 2, 5], [1, 3, 1],
				[2, 0, 1], [2, 1, 1], [2, 2, 2], [2, 3, 4], [3, 0, 4], [3, 1, 5], [3, 2, 1], [3, 3, 1]]}")), new List<int>());
		host.Execute("wait 4");
		LevelData level = LevelScene.levelData;
		CellData[][] m = level.cells.matrix;
		GemData overTheHole = m[0][1].gem;
		Swap(m[2][2], m[3][2], false);

		Assert.Equal(60, level.score);
		Assert.Equal(9, level.turnLeftCount);
		Assert.Equal(2, level.GetColorCountToCollect(ColorLibrary.instance.GetItem(1)));
		Assert.Same(overTheHole, m[2][1].gem);
		Func<int, int, int> color = (row, col) => m[row][col].gem.color.id;
		Assert.Equal(new[] { 2, 4, 1, 3, 3, 5, 4, 4, 5, 2, 1 }, new[] { color(1, 0), color(1, 2), color(1, 3), color(2, 0), color(2, 1), color(2, 2), color(2, 3), color(3, 0), color(3, 1), color(3, 2), color(3, 3) });
		Assert.NotNull(m[0][0].gem);
		Assert.True(PlayPanel.gemViews.ContainsKey(m[0][0].gem));
		Assert.Null(m[0][1].gem);
		Assert.Null(m[0][2].gem);
		Assert.Equal(1, m[0][3].gem.color.id);
	}

	/// <summary>
	/// Level 10, a time level: gems falling in after a line may carry extra time (here, in the first
	/// turn, all of them); one of them lined up adds its five seconds to the clock.
	/// </summary>
	[Fact]
	public void AGemCarryingExtraTimeAddsItsSecondsToTheClockWhenRemoved()
	{
		LevelData level = StartLevel(10);
		Controls.instance.extraTimeGenerationChance = 1;
		CellData[] swap = Swaps(level)[0].Value;
		Swap(swap[0], swap[1]);
		Controls.instance.extraTimeGenerationChance = 0;
		List<GemData> marked = level.gems.list.FindAll(gem => gem.containsExtraTime);
		Assert.NotEmpty(marked);

		// The time left is read for one moment, before and after, so the seconds the turns take do not count.
		int stamp = PFExtensions.PFExtension.GetTimestamp(), left = level.GetLeftTime(stamp), removed = 0;
		while (removed == 0)
		{
			Assert.False(LevelScene.playDone);
			swap = Swaps(level)[0].Value;
			Swap(swap[0], swap[1]);
			removed = marked.RemoveAll(gem => !level.gems.list.Contains(gem));
		}
		Assert.Equal(left + 5 * removed, level.GetLeftTime(stamp));
	}
}
