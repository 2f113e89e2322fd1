using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>The tutorial scenarios of the first levels, run through play.</summary>
public class TutorialTests : GameTest
{
	private static string Point(int row, int col)
	{
		Vector3 p = PlayPanel.instance.transform.position + new Vector3(col * PlayPanel.CELL_WIDTH, -row * PlayPanel.CELL_HEIGHT);
		float ratio = GlobalSceneManager.instance.ratio;
		return string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.x / ratio + Screen.width / 2f, p.y / ratio + Screen.height / 2f);
	}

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
		host.Execute("drag " + Point(1, 1) + " " + Point(1, 2));
		host.Execute("wait 2");
		Assert.Equal(15, level.turnLeftCount);
		host.Execute("drag " + Point(0, 1) + " " + Point(0, 2));
		host.Execute("wait 5");
		Assert.Empty(Engine.exceptions);
		Assert.Equal(14, level.turnLeftCount);
		Assert.True(UserData.instance.tutorial.TestScenarioPassed(1));
		Assert.Empty(TutorialController.instance.availableCells);
	}
}
