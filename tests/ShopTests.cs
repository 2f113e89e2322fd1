/*
 * Drives the game through a GameHost that takes text commands (click, touch, key, wait, screen),
 * then checks the screen dump and the UserData singleton after currency is spent on boosts, lives
 * and market items, after bank visits and after daily bonuses. The helpers set up state before the
 * first command: OpenBoostBuy records progress and funds the wallet, then walks the map to level
 * 8's add button, while PlayLevel8 loads level 8 directly. Tests that open the bank unset
 * GAME_OFFLINE first. Every test ends by asserting that Engine.exceptions is empty.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>Spending the game currency, the bank and the daily bonus (jobs 9-12) through the host.</summary>
public class ShopTests : GameTest
{
	/// <summary>
	/// Reads the wallet under the key "currency2", which is the only currency these tests add,
	/// spend or check.
	/// </summary>
	static int Currency()
	{
		return UserData.instance.money.GetCount("currency2");
	}

	static int Boosts(int id)
	{
		// A boost id that has never been granted has no key, so it reads as 0 instead of throwing
		// KeyNotFoundException.
		return UserData.instance.boosts.ContainsKey(id) ? UserData.instance.boosts[id] : 0;
	}

	/// <summary>Levels 1-7 passed, level 8's start window from the map, its coins boost's add button.</summary>
	static GameHost OpenBoostBuy(int currency)
	{
		GameHost host = StartGame();
		// Each of levels 1 to 7 is recorded as completed with 1000 points before the map is
		// opened, so the map shows that progress.
		for (int id = 1; id <= 7; id++)
			UserData.instance.levelStatistics.AddCompletionResult(LevelLibrary.instance.GetItem(id), 1000);
		// The currency goes in before playBtn, so the start window already sees the balance that
		// the test chose.
		UserData.instance.money.AddCount("currency2", currency);
		host.Execute("click playBtn");
		host.Execute("wait 3");
		host.Execute("click level_8");
		host.Execute("wait 2");
		host.Execute("click addBtn");
		host.Execute("wait 1");
		return host;
	}

	/// <summary>Level 8 in play, with that much currency.</summary>
	static GameHost PlayLevel8(int currency)
	{
		GameHost host = StartGame();
		UserData.instance.money.AddCount("currency2", currency);
		// Goes straight to the level scene without the map or the start window, passing an empty
		// list as the second argument.
		GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.GetItem(8), new System.Collections.Generic.List<int>());
		host.Execute("wait 4");
		return host;
	}

	[Fact]
	public void BoostBoughtWithEnoughCurrencyIsSpentOnTheLevelItStartsWith()
	{
		// The wallet holds 25 and the shown price is 10, so a buy leaves 25 - 10 = 15 and one
		// boost of id 7.
		GameHost host = OpenBoostBuy(25);
		Assert.Contains("boostPrice (-50, 50) [UILabel: 10]", host.Execute("screen"));
		host.Execute("click buyBtn");
		host.Execute("wait 1");
		string screen = host.Execute("screen");
		Assert.Contains("[UILabel: Purchase complete!]", screen);
		Assert.Contains("boostItem(Clone)/toggle/Label (-300, 50) [UILabel: 1]", screen);
		Assert.Equal(15, Currency());
		Assert.Equal(1, Boosts(7));

		// Chosen and played, the boost is spent and LevelData.Load drops its coin on the board.
		host.Execute("click MapScene(Clone)/UI Root/StartLevelWindow/boostContent/boosts/boostsContent/boostItem(Clone)/toggle");
		host.Execute("click MapScene(Clone)/UI Root/StartLevelWindow/mainPartButtonsController/playBtn");
		host.Execute("wait 4");
		Assert.True(LevelScene.levelData.hasCoinStartBoost);
		Assert.Equal(1, LevelScene.levelData.gems.coinCount);
		Assert.Equal(0, Boosts(7));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TooLittleCurrencyReachesTheBankWhichCreditsNothingUnpaid()
	{
		// With 5 in the wallet and a price of 10, buyBtn opens the bank instead of a buy window.
		GameHost host = OpenBoostBuy(5);
		// The bank is used with GAME_OFFLINE unset, and the finally block sets it back to "1" even
		// if an assertion throws.
		Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
		try
		{
			host.Execute("click buyBtn");
			host.Execute("wait 1");
			string screen = host.Execute("screen");
			Assert.DoesNotContain("BuyBoostWindow", screen);
			Assert.Contains("[UILabel: 800]", screen);
			// An unpaid bank purchase closes the bank but leaves the wallet at 5 and the boost
			// count at 0.
			host.Execute("click freeBtn");
			host.Execute("click WindowBankItem(Clone)");
			host.Execute("wait 1");
			Assert.DoesNotContain("WindowBank", host.Execute("screen"));
			Assert.Equal(5, Currency());
			Assert.Equal(0, Boosts(7));

			// Only a test's own call makes the store answer paid.
			WindowsManager.instance.ShowBank();
			host.Execute("wait 1");
			// Only this call makes the next store answer paid, so clicking the item now credits
			// 50: 5 + 50 = 55.
			BillingService.PayNextPurchase();
			host.Execute("click WindowBankItem(Clone)");
			host.Execute("wait 1");
			Assert.Equal(55, Currency());
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
		}
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheBankSetsUpItsOwnItemsAndLeavesTheirPrefabBlank()
	{
		GameHost host = StartGame();
		Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
		try
		{
			WindowsManager.instance.ShowBank();
			host.Execute("wait 1");
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
		}
		Assert.Contains("WindowBankItem(Clone)/", host.Execute("screen"));
		// The prefab's id must still be null, which shows the bank gives ids to its clones and
		// does not change the prefab.
		Assert.Null(PrefabHelper.GetPrefab("Windows/WindowBank/WindowBankItem").GetComponent<WindowBankItemController>().id);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DailyBonusIsPaidOnceADay()
	{
		GameHost host = StartGame();
		host.Execute("click playBtn");
		host.Execute("wait 3");
		Assert.Contains("day1/dayTitle (-50, 90) [UILabel: Today]", host.Execute("screen"));
		host.Execute("click continueBtn");
		host.Execute("wait 2");
		// Continuing day 1's window pays its bonus, so the wallet reads 5.
		Assert.Equal(5, Currency());

		// The same day, a new start: the map does not offer it again.
		host = StartGame();
		// Resetting the flag means only the saved state can keep the window from showing again on
		// the same day.
		Main.dailyBonusShown = false;
		host.Execute("click playBtn");
		host.Execute("wait 3");
		Assert.DoesNotContain("DailyBonusWindow", host.Execute("screen"));
		Assert.Equal(5, Currency());

		// A day later by the server's time: day 2's boost.
		UserData.instance.serverTimestamp = 90000;
		WindowsManager.instance.ShowDailyBonus();
		host.Execute("wait 1");
		host.Execute("click continueBtn");
		host.Execute("wait 2");
		Assert.Equal(2, UserData.instance.dailyBonusGrade);
		Assert.Equal(1, Boosts(7));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DailyBonusOpenedAndClosedTwiceADayStillMovesToTheNextDay()
	{
		GameHost host = StartGame();
		// The server time steps to 100000, 172000 and 197200. The first two are 20 hours apart and
		// the third is 27 hours after the first, and closing the window each time still ends at
		// grade 2.
		foreach (int hours in new[] { 0, 20, 27 })
		{
			UserData.instance.serverTimestamp = 100000 + hours * 3600;
			WindowsManager.instance.ShowDailyBonus();
			host.Execute("wait 1");
			host.Execute("click closeBtn");
			host.Execute("wait 1");
		}
		Assert.Equal(2, UserData.instance.dailyBonusGrade);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void NoLivesWindowRefillsForCurrency()
	{
		GameHost host = StartGame();
		// Subtracting the current count takes the lives to zero, so clicking level_1 opens the
		// no-lives window.
		UserData.instance.life.ChangeCount(-UserData.instance.life.count);
		// 35 goes in and 10 is left after buying 5 lives.
		UserData.instance.money.AddCount("currency2", 35);
		host.Execute("click playBtn");
		host.Execute("wait 3");
		// continueBtn is the same button that collected the daily bonus in
		// DailyBonusIsPaidOnceADay.
		host.Execute("click continueBtn");
		host.Execute("wait 2");
		host.Execute("click level_1");
		host.Execute("wait 1");
		Assert.Contains("buyLabel (-50, 50) [UILabel: Buy 5 lives]", host.Execute("screen"));
		host.Execute("click buyBtn");
		host.Execute("wait 1");
		Assert.DoesNotContain("NoLivesWindow", host.Execute("screen"));
		Assert.Equal(10, Currency());
		Assert.Equal(5, UserData.instance.life.count);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheFailWindowsMarketSellsForCurrencySendsTheShortToTheBankAndEscapeGoesToTheMap()
	{
		// 100 currency. Below, item_31 costs 40 (100 to 60) and raises the maximum lives to 6,
		// item_30 costs 50 (60 to 10) for two boosts of id 1, and item_1 then costs more than the
		// 10 that is left.
		GameHost host = PlayLevel8(100);
		// Unset, so that the shortfall on item_1 can open the bank.
		Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
		WindowsManager.instance.ShowLevelFail(LevelScene.levelData);
		host.Execute("wait 2");
		host.Execute("click askBtn");
		host.Execute("wait 2");
		string market = host.Execute("screen");
		Assert.Contains("MarketScene(Clone)/UI Root/itemsGrid/item_30/price (1200, 0) [UILabel: 50]", market);
		// The market lists item_30 and item_31 but no item_2.
		Assert.DoesNotContain("item_2/", market);

		host.Execute("click item_31");
		host.Execute("wait 1");
		host.Execute("click buyBtn");
		host.Execute("wait 1");
		Assert.Equal(60, Currency());
		Assert.Equal(6, UserData.instance.life.maxCount);
		// A bought item_31 is taken off the grid.
		Assert.DoesNotContain("item_31", host.Execute("screen"));

		host.Execute("click item_30");
		host.Execute("wait 1");
		Assert.Contains("boostsGrid/boostItem/label (-50, 50) [UILabel: 2]", host.Execute("screen"));
		host.Execute("click buyBtn");
		host.Execute("wait 1");
		Assert.Equal(10, Currency());
		Assert.Equal(2, Boosts(1));

		host.Execute("click item_1");
		host.Execute("wait 1");
		host.Execute("click buyBtn");
		host.Execute("wait 1");
		string screen = host.Execute("screen");
		// The shortfall opens the bank and not a buy window, and the wallet stays at 10.
		Assert.DoesNotContain("BuyBoostWindow", screen);
		Assert.Contains("WindowBank", screen);
		Assert.Equal(10, Currency());

		// Escape from the bank over the fail window's market goes back to the map scene.
		host.Execute("key Escape");
		host.Execute("wait 2");
		Assert.True(GlobalSceneManager.instance.IsMapScene());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AWhipTappedWithNoneInStockOpensTheAskBoostWindowWhoseBuyGivesItsPackAndPlayGoesOn()
	{
		// 40 in, a price of 30 for a pack of three whips leaves 10, and using one whip leaves 2.
		GameHost host = PlayLevel8(40);
		host.Execute("click whipBtn");
		host.Execute("wait 1");
		Assert.Contains("AskBoostWindow/uiPortraitNoAuth/boostPrice (-50, 50) [UILabel: 30]", host.Execute("screen"));

		host.Execute("click buyBtn");
		host.Execute("wait 2");
		Assert.DoesNotContain("AskBoostWindow", host.Execute("screen"));
		Assert.Equal(10, Currency());
		Assert.Equal(3, Boosts(BoostLibrary.ID_WHIP));
		// The cell and its gem are kept before the whip, so NotSame can check that the touched
		// cell got a different gem.
		CellData cell = LevelScene.levelData.cells.matrix[3][3];
		GemData gem = cell.gem;
		host.Execute("click whipBtn");
		host.Execute("touch " + Point(cell));
		host.Execute("wait 4");
		Assert.Equal(2, Boosts(BoostLibrary.ID_WHIP));
		Assert.NotSame(gem, cell.gem);
		Assert.Empty(Engine.exceptions);
	}
}
