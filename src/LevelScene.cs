using System;
using System.Collections.Generic;

/// <summary>
/// Root of the level scene. The level is loaded in Awake, before the HUD panels under it are
/// enabled, and the processes that move gems are ticked here each frame.
/// </summary>
public class LevelScene : BaseScene
{
	/// <summary>
	/// The level in play; it outlives the scene until the next level loads.
	/// </summary>
	public static LevelData levelData;

	/// <summary>
	/// True once the level has been won or lost.
	/// </summary>
	public static bool playDone;

	/// <summary>
	/// True when the win just saved was the level's first.
	/// </summary>
	public static bool IsItFirstWinForCurrentLevel;

	/// <summary>
	/// Set by GlobalSceneManager.ShowLevel before it loads the scene.
	/// </summary>
	public static LevelLibItem levelLib;
	public static List<int> startBoosts;

	private List<Func<bool>> gemProcesses = new List<Func<bool>>();

	protected override void Awake()
	{
		base.Awake();
		if (levelData != null)
			levelData.Clear();
		levelData = new LevelData();
		levelData.Load(levelLib, startBoosts);
		levelData.useBoost = startBoosts.Count > 0;
		playDone = false;
		IsItFirstWinForCurrentLevel = false;
	}

	protected override void Start()
	{
		base.Start();
		AudioManager.instance.RemoveMusic("map");
		AudioManager.instance.AddMusic("level", AudioManager.instance.PlayLooped("level_theme_1_1", true, AudioManager.instance.gameObject));
		GlobalSceneManager.instance.HideSplash();
	}

	protected override void Update()
	{
		// A process registered while the list is ticked starts on the next frame.
		foreach (Func<bool> process in gemProcesses.ToArray())
		{
			if (process())
				gemProcesses.Remove(process);
		}
	}

	/// <summary>
	/// The process is called each frame until it returns true.
	/// </summary>
	public void AddGemProcess(Func<bool> process)
	{
		gemProcesses.Add(process);
	}
}
