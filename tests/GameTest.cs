using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A test in its own fresh data folder, offline unless it says otherwise, starting the game as
/// the host does.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "match3-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
		// The game asks its server even offline; here that is a closed port on this machine.
		Environment.SetEnvironmentVariable(TALTETRA.ServerAddress.SETTING, "http://127.0.0.1:9");
	}

	public virtual void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
		Environment.SetEnvironmentVariable(TALTETRA.ServerAddress.SETTING, null);
		if (Directory.Exists(dataDir))
			Directory.Delete(dataDir, true);
	}

	/// <summary>Starts the game in the host and runs it until the start menu is up.</summary>
	protected static GameHost StartGame()
	{
		// A new process would start with a new player; the same numbers each run make it repeatable.
		UserData.instance.Init();
		UnityEngine.Random.InitState(7);
		GameHost host = new GameHost();
		host.Start();
		host.Execute("wait 8");
		Assert.Empty(Engine.exceptions);
		return host;
	}

	/// <summary>The screen point of a cell of the board in play.</summary>
	protected static string Point(CellData cell)
	{
		Vector3 p = PlayPanel.instance.transform.position + new Vector3(cell.col * PlayPanel.CELL_WIDTH, -cell.row * PlayPanel.CELL_HEIGHT);
		float ratio = GlobalSceneManager.instance.ratio;
		return string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.x / ratio + Screen.width / 2f, p.y / ratio + Screen.height / 2f);
	}
}
