using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the game's windows, each from its prefab under Resources/Windows, on the current scene's
/// UI root; keeps the list of the open ones and the curtain that dims the screen behind them.
/// </summary>
public class WindowsManager : MonoBehaviour
{
	public static WindowsManager instance
	{
		get;
		private set;
	}

	/// <summary>
	/// How many windows keep the curtain down.
	/// </summary>
	public int curtainCounter
	{
		get;
		private set;
	}

	private List<WindowController> openedWindows = new List<WindowController>();

	private GameObject curtain;

	private LoadingWindowController loading;

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void AddOpenedWindow(WindowController window)
	{
		openedWindows.Add(window);
	}

	public void RemoveOpenedWindow(WindowController window)
	{
		openedWindows.Remove(window);
	}

	public int GetOpenWindowsCount()
	{
		return openedWindows.Count;
	}

	public bool HasNoOpenWindows()
	{
		return openedWindows.Count == 0;
	}

	/// <summary>
	/// Dims the screen behind a window opening under that parent; the map takes no touches meanwhile.
	/// </summary>
	public void CloseTheCurtain(GameObject parent)
	{
		curtainCounter++;
		if (curtain == null)
			curtain = PrefabHelper.InstantiatePrefab("Windows/Curtain", parent, true);
		curtain.transform.parent = parent.transform;
		curtain.SetActive(true);
		TouchMove.touchAvailable = false;
		TouchZoom.touchAvailable = false;
	}

	/// <summary>
	/// A window behind the curtain has closed; the last one lifts it.
	/// </summary>
	public void OpenTheCurtain()
	{
		curtainCounter = Mathf.Max(0, curtainCounter - 1);
		if (curtainCounter == 0 && curtain != null)
			curtain.SetActive(false);
	}

	/// <summary>
	/// A copy of the window's prefab on the current scene's UI root; its Start opens it.
	/// </summary>
	private T ShowWindow<T>(string name) where T : WindowController
	{
		GameObject uiRoot = GameObject.FindGameObjectWithTag("MainUI");
		return PrefabHelper.InstantiatePrefab("Windows/" + name, uiRoot, true).GetComponent<T>();
	}

	public void ShowInfo(string title, string text, Action callback = null)
	{
		ShowWindow<InfoWindowController>("InfoWindow").Load(title, text, callback);
	}

	public void ShowConfirm(string text, Action<bool> callback)
	{
		ShowWindow<AlertWindowController>("ConfirmWindow").Load(string.Empty, text, callback);
	}

	public void ShowAlert(string text, Action<bool> callback)
	{
		ShowWindow<AlertWindowController>("AlertWindow").Load(string.Empty, text, callback);
	}

	public void ShowPopup(string text)
	{
		ShowWindow<WindowPopupController>("PopupWindow").Load(text);
	}

	public void ShowLoading()
	{
		if (loading == null)
			loading = ShowWindow<LoadingWindowController>("LoadingWindow");
	}

	public void HideLoading(bool forced = true)
	{
		if (loading != null)
			loading.Close(forced, false);
		loading = null;
	}

	public void ShowSettings()
	{
		ShowWindow<SettingsWindowController>("SettingsWindow");
	}

	public void ShowNotifications()
	{
		ShowWindow<NotificationsWindowController>("NotificationsWindow");
	}

	public void ShowSubmit()
	{
		ShowWindow<SubmitController>("SubmitWindow");
	}

	public void ShowTutorialHelp(int scenarioID, Action callback)
	{
		ShowWindow<TutorialHelpWindowController>("TutorialHelpWindow").Load(scenarioID, callback);
	}

	public void ShowAuthorize()
	{
		ShowWindow<VKBannerWindowController>("VKBannerWindow");
	}

	public void ShowBank(Action onCloseCallback = null)
	{
		ShowWindow<WindowBankController>("WindowBank/WindowBank").Load(onCloseCallback);
	}

	public void ShowBoostBuy(LevelLibItem levelLib, int boostID, Action closeCallback)
	{
		ShowWindow<BuyBoostWindowController>("BuyBoostWindow").Load(levelLib, boostID, closeCallback);
	}

	public void ShowBoostBuy(MarketLibItem item, Action closeCallback)
	{
		ShowWindow<BuyBoostWindowController>("BuyBoostWindow").Load(item, closeCallback);
	}

	public void ShowAskBoost(int boostID)
	{
		ShowWindow<AskBoostWindowController>("AskBoostWindow").Load(boostID);
	}

	public void ShowRateApp()
	{
		ShowWindow<RateAppController>("RateAppWindow");
	}

	public void ShowGameNotification()
	{
		ShowWindow<GameNotificationWindowController>("GameNotificationWindow");
	}

	public void ShowAdPopup(int integrationID, Action<bool> callback)
	{
		ShowWindow<AdPopupWindowController>("AdPopupWindow").Load(integrationID, callback);
	}

	public void ShowStartLevel(LevelLibItem level)
	{
		ShowWindow<StartLevelWindowController>("StartLevelWindow").Load(level);
	}

	public void ShowPrestartLevel(LevelData level, Action callback = null)
	{
		ShowWindow<PrestartLevelWindowController>("PrestartLevelWindow").Load(level, callback);
	}

	public void ShowLevelWin(LevelData level, LevelLibItem nextLevel)
	{
		ShowWindow<LevelWinWindowController>("LevelWinWindow").Load(level, nextLevel);
	}

	/// <summary>
	/// The level is lost once this window opens; it takes the life.
	/// </summary>
	public void ShowLevelFail(LevelData level)
	{
		LevelScene.playDone = true;
		ShowWindow<LevelFailWindowController>("LevelFailWindow").Load(level);
	}

	public void ShowAdditionalMoves(LevelData level, BoostLibItem boostLoosing, Action onBuyBoost = null)
	{
		ShowWindow<AdditionalMovesWindowController>("AdditionalMovesWindow").Load(level, boostLoosing, onBuyBoost);
	}

	public void ShowNoLives()
	{
		ShowWindow<NoLivesWindowController>("NoLivesWindow");
	}

	/// <summary>
	/// The daily bonus, unless it was taken less than a day ago by the server's time.
	/// </summary>
	public void ShowDailyBonus()
	{
		if ((PFExtensions.PFExtension.TimestampToDateTime(UserData.instance.serverTimestamp) - UserData.instance.dailyBonusLastTaken).TotalDays < 1.0)
			return;
		ShowWindow<DailyBonusWindowController>("DailyBonusWindow");
	}

	public void ShowBulbulyator()
	{
		ShowWindow<BulbulyatorWindowController>("BulbulyatorWindow");
	}

	/// <summary>
	/// The friends to send lives to, ask them of and invite; the caller's flag asks nothing more here.
	/// </summary>
	public void ShowAllFriends(bool forced)
	{
		ShowWindow<AllFriendsWindowController>("AllFriendsWindow");
	}
}
