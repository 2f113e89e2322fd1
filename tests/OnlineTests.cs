/*
 * These tests play the game online against a local GameServer. The constructor writes a JSON file
 * of social-network data into dataDir and points an environment variable at it. It then clears
 * GAME_OFFLINE, starts the server, points the server address setting at it, and forgets the
 * player. Dispose undoes these steps. Assertions compare UserData, the settings and the friends
 * lists with the server's player records. Those records are keyed by a device id, or by a social
 * id once the player has signed in.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The online start, sign-in and sync (jobs 1, 2, 14, 19) against the game server's stand-in.</summary>
public class OnlineTests : GameTest
{
	private readonly GameServer server;
	/// <summary>
	/// This is the server's key for a player known only by device. After sign-in, the record is
	/// keyed by the social id ("500") instead.
	/// </summary>
	private readonly string device = "device:" + SystemInfo.deviceUniqueIdentifier;
	private const string PICTURE = "http://example.com/p.jpg?oh=a%2Bb&oe=1";

	public OnlineTests()
	{
		Directory.CreateDirectory(dataDir);
		string facebook = Path.Combine(dataDir, "facebook.json");
		// The file holds the signed-in user with id 500 and two friends who have the game
		// installed. Friend 501 has records for levels 1 and 2, so that friend is expected at
		// level 3.
		File.WriteAllText(facebook, "{\"me\":{\"id\":\"500\",\"first_name\":\"Anna\",\"picture\":\"" + PICTURE + "\"},\"friends\":[" +
			"{\"id\":\"501\",\"first_name\":\"Boris\",\"installed\":true,\"levels\":[[1,900],[2,500]]}," +
			"{\"id\":\"502\",\"first_name\":\"Vera\",\"installed\":true,\"levels\":[[1,400]]}]}");
		Environment.SetEnvironmentVariable("FACEBOOK_STANDIN", facebook);
		Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
		server = new GameServer();
		Environment.SetEnvironmentVariable(TALTETRA.ServerAddress.SETTING, server.address);
		// UserData, the friends lists and the sign-in last as long as the process, so each test
		// starts from an empty player.
		ForgetThePlayer();
	}

	/// <summary>The game's player and friends live as long as the process; a new start of the app has none yet.</summary>
	internal static void ForgetThePlayer()
	{
		UserData.instance.Init();
		UserData.instance.DataForLoad(null);
		// Resetting the timestamp to zero means the next sync or start does not carry over the
		// last test's server time.
		UserData.instance.serverTimestamp = 0;
		// Clear is only called once a friends list has been made.
		if (FriendsManager.friendsList != null)
			FriendsManager.Clear();
		FB.Logout();
	}

	public override void Dispose()
	{
		// The server is stopped before the address setting is cleared. The player is forgotten
		// last so the next test starts empty.
		server.Dispose();
		Environment.SetEnvironmentVariable(TALTETRA.ServerAddress.SETTING, null);
		Environment.SetEnvironmentVariable("FACEBOOK_STANDIN", null);
		ForgetThePlayer();
		base.Dispose();
	}

	[Fact]
	public void OnlineStartShowsTheStartMenuWithThePlayerFromTheServer()
	{
		string screen = StartGame().Execute("screen");

		Assert.Contains("startUI/playBtn/playBtnLabel (0, 0) [UILabel: Play]", screen);
		Assert.Contains("startUI/socialBtn/socialBtnLabel (0, 0) [UILabel: Log in]", screen);
		// On a first online start, the uid is the one the server made for this device, the session
		// count is 1, currency2 holds the server's 30, and the level library has been written to
		// dataDir.
		Assert.Equal(server.players[device].uid, UserData.instance.uid);
		Assert.Equal(1, UserData.instance.session);
		Assert.Equal(30, UserData.instance.money.GetCount("currency2"));
		Assert.True(File.Exists(Path.Combine(dataDir, "library.json")));
	}

	[Fact]
	public void SyncSendsTheLevelStatisticsAndReadsTheAnswer()
	{
		GameHost host = StartGame();
		UserData.instance.levelStatistics.AddCompletionResult(LevelLibrary.instance.GetItem(1), 700);
		UserData.instance.Save();
		// The server's score for level 2 is set before the sync, so its answer carries it. After
		// the sync, the server holds 700 for level 1 and the local data holds best 500 for level 2
		// with current level 3.
		server.players[device].levels[2] = new[] { 500, 0 };
		bool synced = false;

		PlatformCurrent.Sync(changed => synced = true, null);
		host.Execute("wait 1");

		Assert.True(synced);
		Assert.Equal(700, server.players[device].levels[1][0]);
		Assert.Equal(500, UserData.instance.levelStatistics.GetStatistics(2).bestScore);
		Assert.Equal(3, UserData.instance.levelStatistics.currentLevel);

		// Pausing must also reach the server: some entry in its log has to contain the player's
		// uid.
		host.Execute("pause");
		host.Execute("wait 1");
		Assert.Contains(server.log, entry => entry.ToString().Contains(UserData.instance.uid));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AServerErrorOrNoServerLeavesTheGameOnTheLocalSave(bool unreachable)
	{
		// The first start creates the server's record and saves 40 on top of the server's 30. The
		// second start meets a dead or failing server and must keep the local save: 70 currency,
		// the same uid, and the server still counting only one session.
		StartGame();
		UserData.instance.money.AddCount("currency2", 40);
		UserData.instance.Save();
		string uid = UserData.instance.uid;
		if (unreachable)
			server.Dispose();
		else
			server.error = "test error";

		string screen = StartGame().Execute("screen");

		Assert.Contains("startUI/socialBtn/socialBtnLabel (0, 0) [UILabel: Log in]", screen);
		Assert.Equal(70, UserData.instance.money.GetCount("currency2"));
		Assert.Equal(uid, UserData.instance.uid);
		Assert.Equal(1, server.players[device].sessions);
	}

	[Fact]
	public void TheSocialButtonSignsInLoadsBothFriendsAndOpensTheMap()
	{
		GameHost host = StartGame();
		host.Execute("click socialBtn");
		host.Execute("wait 2");

		// After sign-in, the server record under id 500 holds the first name and the picture
		// address exactly as given, encoded query included. Friend 501 is at level 3 because
		// levels 1 and 2 are passed.
		Assert.Equal("fb", SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform));
		Assert.Equal("true", SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized));
		Assert.Equal("Anna", server.players["500"].firstName);
		Assert.Equal(PICTURE, server.players["500"].avatar);
		Assert.Equal(new[] { "Boris", "Vera" }, FriendsManager.friendsList.Select(f => f.firstName).OrderBy(n => n));
		Assert.Equal(3, ((FriendData)FriendsManager.GetBySocialID("501")).level);
		Assert.True(GlobalSceneManager.instance.IsMapScene());
	}

	[Fact]
	public void FriendsFetchedAgainAreListedOnceAndAFailedInvitableListStillAnswers()
	{
		GameHost host = StartGame();
		host.Execute("click socialBtn");
		host.Execute("wait 2");
		List<BaseFriendData> answered = null;
		// This fetches the friends again after the sign-in has already loaded them. The two lists
		// together still hold two, so a friend fetched twice is not listed twice.
		FriendsManager.Get(true, friends => answered = friends);
		host.Execute("wait 1");
		Assert.Equal(2, FriendsManager.mobileFriends.Count + FriendsManager.socialOnlyFriends.Count);

		answered = null;
		FriendsManager.Get(true, friends => answered = friends);
		// Logged out before the invitable friends are asked, that request fails.
		FB.Logout();
		host.Execute("wait 1");
		// Even with the invitable request failing, the callback still gets both friends.
		Assert.Equal(2, answered.Count);
	}

	[Fact]
	public void AUrlRequestWithOnlyASuccessCallbackAnswers()
	{
		string text = null;
		// No host wait runs here, so the answer is polled for up to five seconds.
		UrlRequest.GetResponse(server.address + "/lib_1_en.json", answer => text = answer);
		Assert.True(SpinWait.SpinUntil(() => text != null, 5000));
		Assert.Contains("\"levels\"", text);
	}
}
