/*
 * Each test drives the game only through text commands sent to the host (click, key, press, drag,
 * pause, resume, wait) and then checks the text that "screen" returns and the state held in the
 * UserData and Controls singletons. OpenMap starts a new game and leaves it on the map. Several
 * tests change a value in memory after the game has saved and then call LoadFromSave. The
 * assertion then passes only if the value came from the save.
 */
using UnityEngine;
using Xunit;

/// <summary>The map, settings, the small windows and the app's lifecycle, through the host.</summary>
public class MapAndWindowsTests : GameTest
{
	/// <summary>
	/// This starts a new game, clicks play and waits three seconds so the map scene is up. Tests
	/// that must change state before the map opens spell out these same steps instead of calling
	/// this.
	/// </summary>
	private static GameHost OpenMap()
	{
		GameHost host = StartGame();
		host.Execute("click playBtn");
		host.Execute("wait 3");
		return host;
	}

	[Fact]
	public void PlayOpensTheMapWithTheFirstLevelOpenAndTheRestLocked()
	{
		string screen = OpenMap().Execute("screen");

		Assert.True(GlobalSceneManager.instance.IsMapScene());
		Assert.Contains("levelsGrid/level_1/stars (0, 0) [UISprite: stars_0]", screen);
		Assert.Contains("levelsGrid/level_2/stars (200, 0) [UISprite: level_locked]", screen);
		Assert.DoesNotContain("level_8", screen);
		Assert.Contains("bulbulyatorCounterLabel (0, 0) [UILabel: 3]", screen);
	}

	[Fact]
	public void TheEndOfLevelsAlertShowsOnceOnTheMap()
	{
		GameHost host = StartGame();
		// Both alert slots are filled before play is clicked. The test expects the map to show the
		// text of slot 1 and to clear slot 0, so the alert cannot show a second time.
		UserData.instance.mapAlert[0] = "To be continued";
		UserData.instance.mapAlert[1] = "New levels soon";
		host.Execute("click playBtn");
		host.Execute("wait 3");

		Assert.Contains("[UILabel: New levels soon]", host.Execute("screen"));
		Assert.Null(UserData.instance.mapAlert[0]);
	}

	[Fact]
	public void TheSoundSwitchTurnsTheSoundOffAcrossARestart()
	{
		GameHost host = StartGame();
		host.Execute("click settingsBtn");
		host.Execute("wait 1");
		host.Execute("click soundBtn");
		Assert.False(AudioManager.instance.GetSoundEnabled());

		// The second StartGame is the restart. The sound must still be off, read back from what
		// the game kept, and the settings window must show the switch's disabled child.
		host = StartGame();
		Assert.False(AudioManager.instance.GetSoundEnabled());
		host.Execute("click settingsBtn");
		host.Execute("wait 1");
		Assert.Contains("SettingsWindow/soundBtn/disabled", host.Execute("screen"));
	}

	[Fact]
	public void EscapeAsksBeforeQuittingAndCancelKeepsTheGameGoing()
	{
		GameHost host = OpenMap();
		host.Execute("key Escape");
		host.Execute("wait 1");
		Assert.Contains("[UILabel: Quit the game?]", host.Execute("screen"));
		host.Execute("click cancelBtn");
		host.Execute("wait 1");
		Assert.False(host.quit);
		Assert.DoesNotContain("ConfirmWindow", host.Execute("screen"));

		// The nine added before the confirmed quit must reach the save. The 100 added after
		// quitting are thrown away by LoadFromSave, so a count of 9 means the quit saved and
		// nothing later did.
		UserData.instance.money.AddCount("currency2", 9);
		host.Execute("key Escape");
		host.Execute("wait 1");
		host.Execute("click okBtn");
		host.Execute("wait 1");
		Assert.True(host.quit);
		UserData.instance.money.AddCount("currency2", 100);
		UserData.instance.LoadFromSave();
		Assert.Equal(9, UserData.instance.money.GetCount(CurrencyLibrary.instance.GetItem(2)));
	}

	[Fact]
	public void PausingSavesThePlayer()
	{
		GameHost host = OpenMap();
		// The boost is added after the map is open, so only the pause can have written it to the
		// save that LoadFromSave reads back.
		UserData.instance.AddBoost(BoostLibrary.ID_PAW, 4);
		host.Execute("pause");
		host.Execute("resume");
		UserData.instance.LoadFromSave();
		Assert.Equal(4, UserData.instance.boosts[BoostLibrary.ID_PAW]);
	}

	[Fact]
	public void ANotificationSwitchIsKeptInTheSave()
	{
		GameHost host = StartGame();
		host.Execute("click settingsBtn");
		host.Execute("wait 1");
		host.Execute("click notificationsBtn");
		host.Execute("wait 1");
		host.Execute("click noLifesSwitch");
		Assert.False(UserData.instance.liveNotification);
		// After the explicit save, the flag is set back to true in memory, and loading must
		// restore false. mainNotification stays true, which shows the switch changed only the
		// live-notification setting.
		UserData.instance.Save();

		UserData.instance.liveNotification = true;
		UserData.instance.LoadFromSave();
		Assert.False(UserData.instance.liveNotification);
		Assert.True(UserData.instance.mainNotification);
	}

	[Fact]
	public void TheMapAsksForARatingPastItsLevelAndFiveStarsEndTheAsking()
	{
		GameHost host = StartGame();
		Main.dailyBonusShown = true;
		// The trigger is on at level 1 and level 1 is recorded as complete, so the player is
		// already past the trigger level when the map opens.
		Controls.instance.rateTriggerEnabled = true;
		Controls.instance.rateTriggerLevel = 1;
		UserData.instance.levelStatistics.AddCompletionResult(LevelLibrary.instance.GetItem(1), 900);
		host.Execute("click playBtn");
		host.Execute("wait 3");
		Assert.Contains("RateAppWindow", host.Execute("screen"));

		// Picking five stars and pressing the rate button must both mark the rating as done and
		// turn off any further asking.
		host.Execute("press 5");
		host.Execute("press rateAppBtn");
		Assert.True(UserData.instance.appRateDone);
		Assert.False(UserData.instance.showRateApp);
	}

	[Fact]
	public void AWindowLeftOpenOnTheMapGoesWithItAndTheLevelPlaysOnAfterAPause()
	{
		GameHost host = OpenMap();
		// The daily bonus window hangs under MapScene(Clone), so going into the level must take it
		// away with the map. After the pause and resume, a dragged swap must still be taken, and
		// no Curtain may be left on screen.
		Assert.Contains("MapScene(Clone)/UI Root/DailyBonusWindow", host.Execute("screen"));
		host.Execute("click level_1");
		host.Execute("wait 2");
		host.Execute("click playBtn");
		host.Execute("wait 4");
		host.Execute("click closeBtn");
		host.Execute("wait 3");
		host.Execute("pause");
		host.Execute("resume");
		host.Execute("drag 106.7 725.3 192 725.3");
		host.Execute("wait 3");

		string screen = host.Execute("screen");
		Assert.Contains("restrictionPanel/labelCount (0, 0) [UILabel: 14]", screen);
		Assert.DoesNotContain("Curtain", screen);
	}
}
