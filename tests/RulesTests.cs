/*
 * These tests need no game start. They check match shapes, call chains, tutorial saves, a switch's
 * icons and a throw. The assembly attribute makes every test class in the assembly run one at a
 * time, because all of them share static engine state.
 */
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
		// The first count goes with the horizontal direction and the second with the vertical, as
		// (3,1) gives the horizontal four and (0,3) the vertical one. When counts fit several
		// shapes, the largest is chosen. One neighbour each way, (1,1), makes no match.
		Assert.Same(MatchType.LINE_OF_FIVE, MatchType.GetByMatchCounts(4, 2));
		Assert.Same(MatchType.FIGURE_OF_FIVE, MatchType.GetByMatchCounts(2, 2));
		Assert.Same(MatchType.LINE_OF_FOUR_VER, MatchType.GetByMatchCounts(0, 3));
		Assert.Same(MatchType.LINE_OF_FOUR_HOR, MatchType.GetByMatchCounts(3, 1));
		Assert.Same(MatchType.LINE_OF_THREE, MatchType.GetByMatchCounts(1, 2));
		Assert.Null(MatchType.GetByMatchCounts(1, 1));
		Assert.Equal(1.5f, MatchType.LINE_OF_FOUR_HOR.scoreCoef);
	}

	[Fact]
	public void CallChainRunsEachActionAfterThePreviousCompletesAndCanRunAgain()
	{
		List<string> log = new List<string>();
		CallChain chain = null;
		// The final callback is passed in up front. Start runs only the first action, and each
		// ChainComplete runs the next one. Completing the last action runs the final callback. The
		// chain can be given a new action and started again, which runs it and then the final
		// callback once more.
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
		// The tutorial save is the passed scenario ids joined by commas, and it is read back from
		// a JSON string value. An empty string leaves no scenario passed.
		loaded.LoadFromSave(new JValue(data.ToJson()));
		Assert.Equal("1,3", data.ToJson());
		Assert.True(loaded.TestScenarioPassed(3));
		Assert.False(loaded.TestScenarioPassed(2));

		loaded.LoadFromSave(new JValue(""));
		Assert.Empty(loaded.passedScenarios);
	}

	[Fact]
	public void SwitchShowsTheIconOfItsState()
	{
		// The shared engine state is reset so objects and exceptions from earlier tests do not
		// carry over.
		Engine.Reset();
		Switch toggle = new GameObject("switch").AddComponent<Switch>();
		toggle.SetState(true);
		// Set to on and then flipped, the switch is off. Its "disabled" child must be active and
		// its "isEnabled" child hidden.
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
		// A second throw while the bird is still flying is ignored. After five seconds, only the
		// first callback has run, once (1, not 11), and the bird sits exactly on the first target.
		bird.Throw(new Vector3(-50f, 0f, 0f), () => landed += 10);
		Assert.True(bird.IsFlying);
		Engine.Run(5f);
		Assert.False(bird.IsFlying);
		Assert.Equal(1, landed);
		Assert.Equal(new Vector3(300f, 200f, 0f), bird.transform.localPosition);
	}
}
