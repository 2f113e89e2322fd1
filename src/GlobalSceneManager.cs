using System;
using UnityEngine;

/// <summary>
/// App-wide singleton that loads the scenes (each a prefab under Resources), shows the splash
/// between them and reports orientation changes.
/// </summary>
public class GlobalSceneManager : MonoBehaviour
{
	/// <summary>
	/// Seconds the splash covers a scene change or a turn of the screen.
	/// </summary>
	public static float splashDuration = 0.5f;

	/// <summary>
	/// Seconds the longest panel animation takes.
	/// </summary>
	public static float maxTimeForAnimation = 0.5f;

	public static bool AllFriendWinActive = false;

	public static bool PresentWinActive = false;

	public static GlobalSceneManager instance
	{
		get;
		private set;
	}

	/// <summary>
	/// True until the first load chain has finished.
	/// </summary>
	public bool isLoad = true;

	public BaseScene currentScene { get; set; }

	public Action<ScreenOrientation> onScreenOrientationChange;

	private ScreenOrientation orientation;

	/// <summary>
	/// UI units per screen pixel.
	/// </summary>
	public float ratio
	{
		get { return (float)GameObject.FindGameObjectWithTag("MainUI").GetComponent<UIRoot>().activeHeight / Screen.height; }
	}

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		orientation = Screen.orientation;
	}

	private void Start()
	{
		ShowStart();
	}

	private void Update()
	{
		if (Screen.orientation != orientation)
		{
			orientation = Screen.orientation;
			if (onScreenOrientationChange != null)
				onScreenOrientationChange(orientation);
		}
	}

	public void ShowSplash()
	{
		SplashController.instance.gameObject.SetActive(true);
	}

	public void HideSplash()
	{
		SplashController.instance.gameObject.SetActive(false);
	}

	public void ShowStart()
	{
		LoadScene("StartScene");
	}

	/// <summary>
	/// The game has one map, whatever mapID asks.
	/// </summary>
	public void ShowMap(int mapID = 0)
	{
		LoadScene("MapScene");
	}

	/// <summary>
	/// Loads the level scene for that level, played with those start boosts.
	/// </summary>
	public void ShowLevel(LevelLibItem level, System.Collections.Generic.List<int> startBoosts)
	{
		LevelScene.levelLib = level;
		LevelScene.startBoosts = startBoosts;
		LoadScene("LevelScene");
	}

	public void ShowMarket()
	{
		LoadScene("MarketScene");
	}

	public void ShowPresents()
	{
		LoadScene("PresentsScene");
	}

	public bool IsLevelScene()
	{
		return currentScene is LevelScene;
	}

	public bool IsMapScene()
	{
		return currentScene != null && currentScene.name == "MapScene(Clone)";
	}

	public bool IsMarketScene()
	{
		return currentScene != null && currentScene.name == "MarketScene(Clone)";
	}

	/// <summary>
	/// Replaces the current scene with a copy of the scene prefab at that path.
	/// </summary>
	private void LoadScene(string path)
	{
		// The old scene goes at once, as a scene load unloads it, and is destroyed at the frame's end.
		if (currentScene != null)
		{
			currentScene.gameObject.SetActive(false);
			Destroy(currentScene.gameObject);
		}
		currentScene = null;
		Instantiate(Resources.Load<GameObject>(path));
	}
}
