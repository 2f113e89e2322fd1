/*
 * These tests check the player data classes directly after a game start: level statistics and
 * their save, lives over time, and the save of boosts, tutorial and settings. They also check that
 * drops are turned into money and buffs. Where a test saves and loads, values changed in between
 * must be lost.
 */
using Newtonsoft.Json.Linq;
using PFExtensions;
using Xunit;

/// <summary>The rules of the player's saved data that the jobs rest on.</summary>
public class PlayerDataTests : GameTest
{
	[Fact]
	public void PassingTheCurrentLevelUnlocksTheNextAndSurvivesASave()
	{
		StartGame();
		LevelStatisticsData statistics = UserData.instance.levelStatistics;
		// A score of 700 on level 1 earns two stars and moves the current level to 2. A later 300
		// keeps the best at 700 and does not move the current level.
		statistics.AddCompletionResult(LevelLibrary.instance.GetItem(1), 700);
		Assert.Equal(2, statistics.currentLevel);
		Assert.Equal(2, statistics.GetStatistics(1).bestStarCount);
		statistics.AddCompletionResult(LevelLibrary.instance.GetItem(1), 300);
		Assert.Equal(2, statistics.currentLevel);
		Assert.Equal(700, statistics.GetStatistics(1).bestScore);

		UserData.instance.Save();
		UserData.instance.LoadFromSave();
		Assert.Equal(2, UserData.instance.levelStatistics.currentLevel);
		Assert.Equal(700, UserData.instance.levelStatistics.GetStatistics(1).bestScore);

		LevelStatisticsData fromServer = new LevelStatisticsData();
		// Loading rows for levels 1 and 2 makes 2 the last passed level and 3 the current one. The
		// row whose first value is 0 does not change that.
		fromServer.Load(JToken.Parse("[[1, 900, 1, 3], [2, 500, 1, 1], [0, 1, 1, 1]]"));
		Assert.Equal(2, fromServer.lastPassedLevel);
		Assert.Equal(3, fromServer.currentLevel);
	}

	[Fact]
	public void LivesRefillForTheMissedPeriodsAndAQuitCostsOne()
	{
		StartGame();
		PlayerLifeData life = new PlayerLifeData();
		int now = PFExtension.GetTimestamp();
		// With one life, a 1800-second period and the last refill 4000 seconds ago, two whole
		// periods (3600 s) add two lives, giving 3. 400 seconds of the third period have passed,
		// so the next life is 1400 seconds away. The range allows a second or two for the test to
		// run.
		life.LoadFromSave(JToken.Parse("{\"autoIncrementPeriod\":1800,\"autoIncrementDelta\":1,\"baseMaxCount\":5,\"tempMaxCount\":0," +
			"\"count\":1,\"lastAutoIncrementTime\":" + (now - 4000) + "}"));
		Assert.Equal(3, life.count);
		Assert.InRange(life.GetTimeToNextAutoIncrement(), 1398, 1400);

		// A full five lives saved with a quit timestamp drop to four on load, and the timestamp is
		// written back as zero so it counts only once.
		life.LoadFromSave(JToken.Parse("{\"autoIncrementPeriod\":1800,\"autoIncrementDelta\":1,\"baseMaxCount\":5,\"tempMaxCount\":0," +
			"\"count\":5,\"lastAutoIncrementTime\":0,\"quitTimestamp\":" + now + "}"));
		Assert.Equal(4, life.count);
		Assert.Equal(0, (int)life.ToJson()["quitTimestamp"]);

		// Adding more than the maximum still leaves the lives counted as full.
		life.ChangeCount(10);
		Assert.True(life.isFull);
	}

	[Fact]
	public void TheSaveKeepsBoostsTutorialAndSettings()
	{
		StartGame();
		UserData user = UserData.instance;
		user.AddBoost(BoostLibrary.ID_PAW, 2);
		user.AddBoost(BoostLibrary.ID_WHIP, 3);
		// Whip ends at 3 - 1 = 2. The paw boost and the rating flag changed after Save must be
		// undone by LoadFromSave.
		user.DecrementBoost(BoostLibrary.ID_WHIP);
		user.tutorial.PassScenario(1);
		user.showRateApp = false;
		user.session = 3;
		user.Save();
		user.AddBoost(BoostLibrary.ID_PAW, 5);
		user.showRateApp = true;

		user.LoadFromSave();
		Assert.Equal(2, user.boosts[BoostLibrary.ID_PAW]);
		Assert.Equal(2, user.boosts[BoostLibrary.ID_WHIP]);
		Assert.True(user.tutorial.TestScenarioPassed(1));
		Assert.False(user.showRateApp);
		Assert.Equal(3, user.session);
	}

	[Fact]
	public void DropsOfANewCurrencyOrAHeldBuffAreTakenAndPriced()
	{
		StartGame();
		UserData user = UserData.instance;
		Price price = new Price(JToken.Parse("{\"currency1\":5}"));
		Assert.False(user.money.TestCovers(price));

		// Buff 2 is dropped twice but is held as a single key.
		user.ApplyDrops(new Drops(JToken.Parse("[{\"type\":\"money\",\"currency\":\"currency1\",\"count\":5},{\"type\":\"buff\",\"id\":2},{\"type\":\"buff\",\"id\":2}]")));
		Assert.True(user.money.TestCovers(price));
		Assert.Equal(new[] { 2 }, user.buffs.Keys);
	}
}
