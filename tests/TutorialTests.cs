using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The tutorial scenarios of the first levels, run through play.</summary>
public class TutorialTests : GameTest
{
	/// <summary>After the prestart window the help window opens; closed, only the scenario's two cells swap, and the swap ends it.</summary>
	[Fact]
	public void Level1PlaysTheMatch3ScenarioToItsEnd()
	{
		GameHost host = StartGame();
		GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.GetItem(1), new List<int>());
		host.Execute("wait 4");
		Assert.Contains("TutorialHelpWindow", host.Execute("screen"));
		host.Execute("click LevelScene(Clone)/UI Root/TutorialHelpWindow/closeBtn");
		host.Execute("wait 2");
		Assert.Equal(new List<Vector2> { new Vector2(0, 1), new Vector2(0, 2) }, TutorialController.instance.availableCells);
		LevelData level = LevelScene.levelData;
		CellData[][] m = level.cells.matrix;
		host.Execute("drag " + Point(m[1][1]) + " " + Point(m[1][2]));
		host.Execute("wait 2");
		Assert.Equal(15, level.turnLeftCount);
		host.Execute("drag " + Point(m[0][1]) + " " + Point(m[0][2]));
		host.Execute("wait 5");
		Assert.Empty(Engine.exceptions);
		Assert.Equal(14, level.turnLeftCount);
		Assert.True(UserData.instance.tutorial.TestScenarioPassed(1));
		Assert.Empty(TutorialController.instance.availableCells);
	}

	/// <summary>Levels 2-7: the scenario's swaps (row, column, row, column), or for the whip its button and a touch, play out on the level's board to its end.</summary>
	[Theory]
	[InlineData(2, "1 3 1 4", "2 4 3 4")]
	[InlineData(3, "1 3 2 3", "2 3 3 3")]
	[InlineData(4, "4 2 4 3")]
	[InlineData(5, "3 4 4 4", "4 4 5 4")]
	[InlineData(6, "1 1 2 1")]
	[InlineData(7, "whip", "5 4")]
	public void ALevelPlaysItsScenarioToItsEnd(int id, params string[] steps)
	{
		GameHost host = StartGame();
		GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.GetItem(id), new List<int>());
		host.Execute("wait 4");
		host.Execute("click LevelScene(Clone)/UI Root/TutorialHelpWindow/closeBtn");
		host.Execute("wait 2");
		int turns = LevelScene.levelData.turnLeftCount;
		CellData[][] m = LevelScene.levelData.cells.matrix;
		foreach (string step in steps)
		{
			int[] n = System.Array.ConvertAll(step.Split(' '), s => s == "whip" ? 0 : int.Parse(s));
			host.Execute(step == "whip" ? "click whipBtn" : n.Length == 2 ? "touch " + Point(m[n[0]][n[1]]) : "drag " + Point(m[n[0]][n[1]]) + " " + Point(m[n[2]][n[3]]));
			host.Execute("wait 5");
			Assert.Empty(Engine.exceptions);
		}
		Assert.Equal(turns - (id == 7 ? 0 : steps.Length), LevelScene.levelData.turnLeftCount);
		Assert.True(UserData.instance.tutorial.TestScenarioPassed(id));
		Assert.Empty(TutorialController.instance.availableCells);
	}
}
