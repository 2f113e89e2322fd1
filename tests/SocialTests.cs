/*
 * Runs the game online against a local GameServer built from a JSON file that the constructor
 * writes: the player plus two friends who have the game, with level-1 scores of 300 and 500, and
 * one gift from each, a life given and a life asked. Tests log in with the social button, then
 * check the screen dump, UserData and the server's gifts list, where the lives and requests the
 * game sends appear. The constructor points the game at the file and the server through
 * environment variables and clears GAME_OFFLINE. Dispose stops the server, clears those variables
 * and forgets the player before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Friends, presents, the friends' top and the bulbulyator (jobs 7, 14-16) online, on the server
/// stand-in and a Facebook stand-in file of the player and two friends with the game, who left the
/// player a life sent and a life asked.
/// </summary>
public class SocialTests : GameTest
{
	/// <summary>
	/// The ids of the player and the two friends, used to match the from and to fields of gifts.
	/// </summary>
	const string ME = "100000000000001", BORIS = "100000000000002", VERA = "100000000000003";

	/// <summary>
	/// xUnit builds a new class instance for each test, so each test gets its own server and gift
	/// list.
	/// </summary>
	readonly GameServer server;

	public SocialTests()
	{
		// CreateDirectory does nothing if the folder already exists.
		Directory.CreateDirectory(dataDir);
		string file = Path.Combine(dataDir, "facebook.json");
		// The first friend left a 'give' gift and has level 1 at 300 points; the second left an
		// 'ask' gift and has level 1 at 500.
		File.WriteAllText(file, "{'me':{'id':'" + ME + "','first_name':'Anna','last_name':'T'},'friends':["
			+ "{'id':'" + BORIS + "','first_name':'Boris','last_name':'P','installed':true,'devices':[{}],'levels':[[1,300]],'gifts':['give']},"
			+ "{'id':'" + VERA + "','first_name':'Vera','last_name':'O','installed':true,'devices':[{}],'levels':[[1,500]],'gifts':['ask']}]}");
		Environment.SetEnvironmentVariable("FACEBOOK_STANDIN", file);
		server = new GameServer(file);
		Environment.SetEnvironmentVariable(TALTETRA.ServerAddress.SETTING, server.address);
		Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
		// Forgetting the player makes the login start fresh.
		OnlineTests.ForgetThePlayer();
	}

	public override void Dispose()
	{
		// The server is stopped before the variables that point at it are cleared.
		server.Dispose();
		Environment.SetEnvironmentVariable(TALTETRA.ServerAddress.SETTING, null);
		Environment.SetEnvironmentVariable("FACEBOOK_STANDIN", null);
		OnlineTests.ForgetThePlayer();
		base.Dispose();
	}

	/// <summary>Starts, logs in with the start menu's social button and reaches the map.</summary>
	GameHost LogIn()
	{
		GameHost host = StartGame();
		host.Execute("click socialBtn");
		host.Execute("wait 3");
		// Login through socialBtn must end on the map within the 3-second wait.
		Assert.True(GlobalSceneManager.instance.IsMapScene());
		return host;
	}

	[Fact]
	public void GiftsLeftByFriendsAreCountedListedAndAnswered()
	{
		GameHost host = LogIn();
		// The two gifts from the file show as a count of 2.
		Assert.Contains("presentsCountLabel (0, 0) [UILabel: 2]", host.Execute("screen"));
		// One life is taken first, so the life from the accepted gift is measured against this
		// lower count.
		UserData.instance.life.ChangeCount(-1);
		int lives = UserData.instance.life.count;

		host.Execute("click presentsBtn");
		host.Execute("wait 1");
		string screen = host.Execute("screen");
		Assert.Contains("[UILabel: Boris P]", screen);
		Assert.Contains("[UILabel: asks you for a life]", screen);
		// A gift that was just created shows a countdown that starts at 23:59.
		Assert.Contains("uiPortrait/timeLabel (0, 0) [UILabel: 23:59:", screen);
		host.Execute("click acceptButton");
		host.Execute("wait 1");
		Assert.Equal(lives + 1, UserData.instance.life.count);
		host.Execute("click cancelButton");
		host.Execute("wait 1");
		// Cancelling the ask gift leaves the lives unchanged, and the server does not mark it done
		// while the window is still open.
		Assert.Equal(lives + 1, UserData.instance.life.count);
		Assert.False(server.gifts[0].done);

		host.Execute("click backButton");
		host.Execute("wait 1");
		Assert.Contains("presentsCountLabel (0, 0) [UILabel: 0]", host.Execute("screen"));
		// Leaving the window marks both gifts done on the server and sets the count to 0.
		Assert.True(server.gifts.Take(2).All(g => g.done));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ResumingTheMapOftenOpensThePresentsOnceForANewGift()
	{
		GameHost host = LogIn();
		// With the server failing, three pause and resume cycles find nothing. After the error is
		// cleared and gift 99 is added, one more resume must show exactly one more message.
		server.error = "busy";
		for (int i = 0; i < 3; i++)
		{
			host.Execute("pause");
			host.Execute("resume");
		}
		host.Execute("wait 1");
		server.error = null;
		// The creation time is the current timestamp, so the gift is new when the next resume
		// checks.
		server.gifts.Add(new GameServer.Gift { id = 99, virality = 1, from = BORIS, to = ME, action = "give", creation = PFExtensions.PFExtension.GetTimestamp() });
		int shown = Main.messageShowCount;
		host.Execute("pause");
		host.Execute("resume");
		host.Execute("wait 1");
		Assert.Equal(shown + 1, Main.messageShowCount);
	}

	[Fact]
	public void AGiftAcceptedPastTheDaysRequestLimitIsNotTaken()
	{
		GameHost host = LogIn();
		// Setting the day's request count to the limit makes accepting the given life add nothing.
		UserData.instance.sendRequestCount = Controls.instance.sendRequestLimit;
		UserData.instance.life.ChangeCount(-1);
		int lives = UserData.instance.life.count;
		host.Execute("click presentsBtn");
		host.Execute("wait 1");
		host.Execute("click acceptButton");
		host.Execute("wait 1");
		Assert.Equal(lives, UserData.instance.life.count);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void LifeSentAndAskedReachTheServer()
	{
		GameHost host = LogIn();
		WindowsManager.instance.ShowAllFriends(false);
		host.Execute("wait 1");
		// Sending a life and asking for one from the friends window both go to the first friend,
		// so the request count ends at 2 and the server gets exactly one give and one ask.
		host.Execute("click sendBtn");
		host.Execute("click askBtn");
		// Switched off once used, the buttons take no second click.
		host.Execute("click sendBtn");
		host.Execute("click askBtn");
		host.Execute("wait 1");
		// The Where query is lazy and is run again by each assertion below.
		IEnumerable<GameServer.Gift> sent = server.gifts.Where(g => g.from == ME);
		Assert.Equal(new[] { "give", "ask" }, sent.Select(g => g.action));
		Assert.All(sent, g => Assert.Equal(BORIS, g.to));
		Assert.Equal(2, UserData.instance.sendRequestCount);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BulbulyatorRewardIsPaidOnce()
	{
		GameHost host = LogIn();
		// Marking the share goal done leaves rating as the last goal, after which the counter
		// shows 0.
		UserData.instance.shareFriendsDone = true;
		host.Execute("click bulbulyatorBtn");
		host.Execute("wait 1");
		host.Execute("click rateBtn");
		host.Execute("wait 1");
		Assert.True(UserData.instance.appRateDone);
		Assert.Contains("bulbulyatorCounterLabel (0, 0) [UILabel: 0]", host.Execute("screen"));
		int money = UserData.instance.money.GetCount("currency2");

		host.Execute("click bulbulyatorBtn");
		host.Execute("wait 1");
		host.Execute("click rewardBtn");
		host.Execute("wait 1");
		// The reward is 10. After it is taken, the bulbulyator button is gone.
		Assert.Equal(money + 10, UserData.instance.money.GetCount("currency2"));
		Assert.DoesNotContain("bulbulyatorBtn", host.Execute("screen"));

		// A new start reads the goal as done and the reward as kept.
		StartGame();
		Assert.False(UserData.instance.bulbulyatorActive);
		Assert.Equal(money + 10, UserData.instance.money.GetCount("currency2"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BulbulyatorRewardTakenOfflineIsNotPaidAgainOnline()
	{
		LogIn();
		// Both goals are done and saved, so the offline restart reads them from the save.
		UserData.instance.shareFriendsDone = UserData.instance.appRateDone = true;
		UserData.instance.Save();
		int money = UserData.instance.money.GetCount("currency2");

		// Restarted offline, the reward is taken; restarted online, the goal stays done.
		Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
		OnlineTests.ForgetThePlayer();
		GameHost host = StartGame();
		host.Execute("click bulbulyatorBtn");
		host.Execute("wait 1");
		host.Execute("click rewardBtn");
		Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
		OnlineTests.ForgetThePlayer();
		host = StartGame();
		Assert.False(UserData.instance.bulbulyatorActive);
		Assert.Equal(money + 10, UserData.instance.money.GetCount("currency2"));
		Assert.DoesNotContain("bulbulyatorBtn", host.Execute("screen"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheTopReloadedAfterASignInSendsEachFriendOneLife()
	{
		GameHost host = LogIn();
		host.Execute("click level_1");
		host.Execute("wait 2");
		// As the sign-in panel does once the player is signed in again.
		UnityEngine.Object.FindObjectOfType<StartLevelWindowController>().SocialController.Start();
		host.Execute("wait 2");
		host.Execute("click sendAllBtn");
		host.Execute("wait 1");
		// OrderBy makes the check independent of the order in which the lives were sent.
		Assert.Equal(new[] { BORIS, VERA }, server.gifts.Where(g => g.from == ME).Select(g => g.to).OrderBy(id => id));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>The friends' top as shown, first place first: "name points".</summary>
	static string[] Top(string screen)
	{
		// Keeps the dump lines under the top list, takes the text after "[UILabel: " (10
		// characters) on the userName and points lines, and pairs names with points in the order
		// they appear.
		string[] lines = screen.Split('\n').Where(l => l.Contains("topPanel/itemsList/")).ToArray();
		Func<string, IEnumerable<string>> labels = part => lines.Where(l => l.Contains(part + " (")).Select(l => l.Substring(l.IndexOf("[UILabel: ") + 10).TrimEnd(']'));
		return labels("/userName").Zip(labels("/points"), (name, points) => name + " " + points).ToArray();
	}

	/// <summary>The first swap of neighbours that lines up three of a colour.</summary>
	static CellData[] LiningSwap(LevelData level)
	{
		// The lambda is declared null first so that it can call itself. run counts the gems of the
		// same colour as c going one way; a count of 2 or more across two opposite directions
		// makes a line of three.
		Func<CellData, int, int, int> run = null;
		run = (c, rowDelta, colDelta) =>
		{
			CellData next = c.GetAdjacentCell(rowDelta, colDelta);
			return next != null && next.gem != null && next.gem.color == c.gem.color ? 1 + run(next, rowDelta, colDelta) : 0;
		};
		foreach (CellData cell in level.cells.list)
		{
			// Only the right and lower neighbours are tried, so each pair of cells is tested once.
			foreach (CellData other in new[] { cell.rightCell, cell.bottomCell })
			{
				if (other == null || !cell.TestAllowsSwapOutGem() || !other.TestAllowsSwapOutGem())
					continue;
				// The swap is tried and then undone by the same call, so the board is only changed
				// by the drag that the caller makes.
				level.gems.Swap(cell.gem, other.gem);
				bool lined = new[] { cell, other }.Any(c => run(c, 0, -1) + run(c, 0, 1) >= 2 || run(c, -1, 0) + run(c, 1, 0) >= 2);
				level.gems.Swap(cell.gem, other.gem);
				if (lined)
					return new[] { cell, other };
			}
		}
		// Returns null when no swap makes a line, and the caller indexes the result without a
		// check.
		return null;
	}

	[Fact]
	public void TopShowsBothFriendsInScoreOrderAndTheWinOutrunsOne()
	{
		GameHost host = LogIn();
		host.Execute("click level_1");
		host.Execute("wait 2");
		// The friends are listed by score, highest first.
		Assert.Equal(new[] { "Vera 500", "Boris 300" }, Top(host.Execute("screen")));

		// Level 1 won by play, past its tutorial, in its last six turns: a line (60 points) or more
		// each passes Boris; on this board they stay under Vera, so the player is second in the top.
		UserData.instance.tutorial.PassScenario(1);
		host.Execute("click MapScene(Clone)/UI Root/StartLevelWindow/mainPartButtonsController/playBtn");
		host.Execute("wait 4");
		LevelData level = LevelScene.levelData;
		// Takes off all but 6 turns. Each drag in the loop must use exactly one turn until play
		// ends.
		level.DecrementTurnCount(level.turnLeftCount - 6);
		while (!LevelScene.playDone)
		{
			int turns = level.turnLeftCount;
			CellData[] swap = LiningSwap(level);
			host.Execute("drag " + Point(swap[0]) + " " + Point(swap[1]));
			host.Execute("wait 6");
			Assert.Equal(turns - 1, level.turnLeftCount);
		}
		host.Execute("wait 3");
		string screen = host.Execute("screen");
		// The player's final score places them between the two friends, and the friend with 300 is
		// the one outrun.
		Assert.Equal(new[] { "Vera 500", "Anna " + level.score, "Boris 300" }, Top(screen));
		Assert.Matches(@"uiFriendsScoreOutrun/Looser/Name \(.*\) \[UILabel: Boris\]", screen);

		// Shared: a story on Boris's feed, then the overtake story.
		TextWriter console = Console.Out, log = new StringWriter();
		Console.SetOut(log);
		host.Execute("click LevelScene(Clone)/UI Root/LevelWinWindow/mainPartButtonsController/shareBtn");
		Console.SetOut(console);
		Assert.Contains("feed story to " + BORIS, log.ToString());
		Assert.Contains("Posting overtake!", log.ToString());
		Assert.Empty(Engine.exceptions);
	}
}
