using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The game runs on one static Unity stand-in, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The rules of the first commit's standalone parts that the jobs rest on.</summary>
public class RulesTests
{
	[Fact]
	public void MatchTypeIsChosenFromTheLargestShapeDown()
	{
		Assert.Same(MatchType.LINE_OF_FIVE, MatchType.GetByMatchCounts(4, 2));
		Assert.Same(MatchType.FIGURE_OF_FIVE, MatchType.GetByMatchCounts(2, 2));
		Assert.Same(MatchType.LINE_OF_FOUR_VER, MatchType.GetByMatchCounts(0, 3));
		Assert.Same(MatchType.LINE_OF_FOUR_HOR, MatchType.GetByMatchCounts(3, 1));
		Assert.Same(MatchType.LINE_OF_THREE, MatchType.GetByMatchCounts(1, 2));
		Assert.Null(MatchType.GetByMatchCounts(1, 1));
		Assert.Equal(1.5f, MatchType.LINE_OF_FOUR_HOR.scoreCoef);
	}

	[Fact]
	public void CellIndexIsRowMajor()
	{
		Assert.Equal(19, new Cell(2, 3).GetIndex(8));
	}

	[Fact]
	public void CallChainRunsEachActionAfterThePreviousCompletesAndCanRunAgain()
	{
		List<string> log = new List<string>();
		CallChain chain = null;
		chain = new CallChain(() => log.Add("done"));
		chain.AddChain(() => log.Add("a"));
		chain.AddChain(() => log.Add("b"));
		chain.Start();
		Assert.Equal(new[] { "a" }, log);
		chain.ChainComplete();
		chain.ChainComplete();
		Assert.Equal(new[] { "a", "b", "done" }, log);

		chain.AddChain(() => log.Add("c"));
		chain.Start();
		chain.ChainComplete();
		Assert.Equal(new[] { "a", "b", "done", "c", "done" }, log);
	}

	[Fact]
	public void TutorialProgressRoundTripsThroughItsSaveString()
	{
		PlayerTutorialData data = new PlayerTutorialData();
		data.PassScenario(1);
		data.PassScenario(3);
		PlayerTutorialData loaded = new PlayerTutorialData();
		loaded.LoadFromSave(new JValue(data.ToJson()));
		Assert.Equal("1,3", data.ToJson());
		Assert.True(loaded.TestScenarioPassed(3));
		Assert.False(loaded.TestScenarioPassed(2));

		loaded.LoadFromSave(new JValue(""));
		Assert.Empty(loaded.passedScenarios);
	}

	[Fact]
	public void FriendRecordsReadTheServerAndSocialFields()
	{
		FriendData friend = new FriendData(JToken.Parse("{\"platform_first_name\":\"Ann\",\"online\":\"yes\",\"level\":4,\"summary_stars\":9," +
			"\"platform_avatar_info\":[{\"link\":\"http://a/1.png\"},{\"link\":\"http://a/2.png\"}],\"mobile\":true}"));
		Assert.Equal("Ann", friend.firstName);
		Assert.True(friend.isOnline);
		Assert.Equal(5, friend.level);
		Assert.Equal(9, friend.sumStars);
		Assert.Equal("http://a/1.png", friend.avatarUrl);
		Assert.True(friend.mobile && friend.canSendLife);
		Assert.Equal(0, new FriendData(JToken.Parse("{}")).level);

		SocialFriendData social = new SocialFriendData(JToken.Parse("{\"id\":\"7\",\"first_name\":\"Bo\",\"picture\":{\"data\":{\"url\":\"u\"}}}"));
		Assert.Equal("7", social.soicalID);
		Assert.False(social.hasMobile);
		Assert.Throws<NullReferenceException>(() => new SocialFriendData(JToken.Parse("{\"id\":\"7\"}")));
	}

	[Fact]
	public void NewsIsSocialOnlyForTheExactYes()
	{
		Assert.True(new NewsData(JToken.Parse("{\"id\":3,\"only_social\":\"yes\"}")).socialOnly);
		NewsData news = new NewsData(JToken.Parse("{\"id\":3,\"only_social\":\"no\",\"button_title\":\"Go\"}"));
		Assert.False(news.socialOnly);
		Assert.Equal("Go", news.buttonTitle);
	}

	private class Item : BaseLibItem { }

	private class Library : BaseLibrary
	{
		public List<Item> items = new List<Item>();

		public override void Init() { Init(items); }

		public BaseLibItem Get(int id) { return GetBaseItem(id); }
	}

	[Fact]
	public void LibraryLooksItemsUpByIdAndRefusesDuplicates()
	{
		Library library = new Library();
		library.items.Add(new Item { id = 4, title = "four" });
		library.Init();
		Assert.Equal("four", library.Get(4).title);
		Assert.Null(library.Get(5));

		Library twice = new Library();
		twice.items.Add(new Item { id = 1 });
		twice.items.Add(new Item { id = 1 });
		Assert.Throws<ArgumentException>(() => twice.Init());
	}

	[Fact]
	public void SwitchShowsTheIconOfItsState()
	{
		Engine.Reset();
		Switch toggle = new GameObject("switch").AddComponent<Switch>();
		toggle.SetState(true);
		toggle.SwitchState();
		Assert.False(toggle.GetState());
		Assert.False(toggle.transform.Find("isEnabled").gameObject.activeSelf);
		Assert.True(toggle.transform.Find("disabled").gameObject.activeSelf);
	}

	[Fact]
	public void BallisticsLandsOnTheTargetAndCallsBackOnce()
	{
		Engine.Reset();
		Ballistics bird = new GameObject("bird").AddComponent<Ballistics>();
		int landed = 0;
		bird.Throw(new Vector3(300f, 200f, 0f), () => landed++);
		bird.Throw(new Vector3(-50f, 0f, 0f), () => landed += 10);
		Assert.True(bird.IsFlying);
		Engine.Run(5f);
		Assert.False(bird.IsFlying);
		Assert.Equal(1, landed);
		Assert.Equal(new Vector3(300f, 200f, 0f), bird.transform.localPosition);
	}
}
