using System;
using System.Collections.Generic;
using PFExtensions;
using UnityEngine;

/// <summary>
/// The map: the levels of the zones up to the current one with their stars and the friends on
/// them, the presents and bulbulyator buttons, and the windows a visit to the map brings up.
/// </summary>
public class MapUI : BaseUI
{
	/// <summary>
	/// The game has one map.
	/// </summary>
	private const int MAP_ID = 1;

	/// <summary>
	/// Seconds the rate-app prompt waits after it was last closed.
	/// </summary>
	private const int RATE_APP_DELAY = 86400;

	[SerializeField]
	private UIGrid levelsGrid;
	[SerializeField]
	private GameObject levelPrototype;
	[SerializeField]
	private GameObject presentsBtn;
	[SerializeField]
	private UILabel presentsCountLabel;
	[SerializeField]
	private GameObject bulbulyatorBtn;
	[SerializeField]
	private UILabel bulbulyatorCounterLabel;
	[SerializeField]
	private GameObject settingsBtn;

	protected override void Start()
	{
		base.Start();
		AudioManager.instance.RemoveMusic("level");
		if (!AudioManager.instance.HasMusic("map"))
		{
			GameObject entity = AudioManager.instance.PlayLooped("map_theme_1_1", true, AudioManager.instance.gameObject);
			AudioManager.instance.AddMusic("map", entity);
		}
		GlobalSceneManager.instance.HideSplash();
		// The start screen turned the orientation checks off as it went; the map turns with the phone.
		OrientationController.SetNeedToCheckOrientation(true);
		TouchMove.touchAvailable = true;
		TouchZoom.touchAvailable = true;

		UIEventListener.Get(presentsBtn).onClick += OnPresentsClick;
		UIEventListener.Get(bulbulyatorBtn).onClick += OnBulbulyatorClick;
		UIEventListener.Get(settingsBtn).onClick += OnSettingsClick;
		UserData.instance.onMessageCountChange += UpdatePresentsCount;

		ShowLevels();
		UpdatePresentsCount();
		CheckBulbylator();
		ShowVisitWindows();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UserData.instance.onMessageCountChange -= UpdatePresentsCount;
	}

	/// <summary>
	/// A button for each level of the zones up to the one of the current level; the levels past the
	/// current one are locked.
	/// </summary>
	private void ShowLevels()
	{
		LevelLibItem current = UserData.instance.levelStatistics.GetCurrentLevelForMap(MAP_ID);
		levelPrototype.SetActive(false);
		foreach (int zoneID in MapLibraryItem.zones)
		{
			ZoneLibItem zone = ZoneLibrary.instance.GetItem(zoneID);
			foreach (int levelID in zone.levels)
			{
				LevelLibItem level = LevelLibrary.instance.GetItem(levelID);
				GameObject button = NGUITools.AddChild(levelsGrid.gameObject, levelPrototype);
				button.name = "level_" + level.dotID;
				button.SetActive(true);
				button.transform.FindChild("label").GetComponent<UILabel>().text = level.dotID.ToString();
				CompletedLevelStatisticsStruct statistics = UserData.instance.levelStatistics.GetStatistics(level.id);
				button.transform.FindChild("stars").GetComponent<UISprite>().spriteName = level.dotID > current.dotID ? "level_locked" : "stars_" + (statistics != null ? statistics.bestStarCount : 0);
				if (level.dotID <= current.dotID)
					UIEventListener.Get(button).onClick += OnLevelClick;
				foreach (FriendData friend in FriendsManager.GetByLevel(level.id))
					PrefabHelper.InstantiatePrefab("Map/MapFriend", button, true).GetComponent<MapFriend>().Load(friend);
			}
			if (zone == ZoneLibrary.instance.GetByLevel(current.id))
				break;
		}
		levelsGrid.Reposition();
	}

	private LevelLibraryData.MapLibItem MapLibraryItem
	{
		get { return LevelLibraryData.MapLibrary.instance.GetItem(MAP_ID); }
	}

	/// <summary>
	/// The end-of-levels alert, then the once-a-visit windows, each as its conditions say.
	/// </summary>
	private void ShowVisitWindows()
	{
		if (UserData.instance.mapAlert[0] != null)
		{
			WindowsManager.instance.ShowInfo(UserData.instance.mapAlert[0], UserData.instance.mapAlert[1]);
			UserData.instance.mapAlert = new string[2];
		}
		if (!Main.dailyBonusShown)
		{
			Main.dailyBonusShown = true;
			WindowsManager.instance.ShowDailyBonus();
		}
		else if (NeedShowRateApp())
		{
			WindowsManager.instance.ShowRateApp();
		}
		else if (UserData.instance.showNotificationWindow)
		{
			UserData.instance.lastShowNotification = PFExtension.GetTimestamp();
			WindowsManager.instance.ShowGameNotification();
		}
		else if (UserData.instance.integrations.Contains(IntegrationLibrary.BELVEMEX_ID))
		{
			WindowsManager.instance.ShowAdPopup(IntegrationLibrary.BELVEMEX_ID, OnAdPopupClosed);
		}
	}

	private bool NeedShowRateApp()
	{
		LevelLibItem passed = LevelLibrary.instance.GetItem(UserData.instance.levelStatistics.lastPassedLevel);
		return UserData.instance.showRateApp
			&& !UserData.instance.appRateDone
			&& Controls.instance.rateTriggerEnabled
			&& passed != null && passed.dotID >= Controls.instance.rateTriggerLevel
			&& PFExtension.GetTimestamp() - UserData.instance.lastShowRateApp >= RATE_APP_DELAY;
	}

	/// <summary>
	/// Taking the offer pays its drops once; the integration is then done, and the server is told.
	/// </summary>
	private void OnAdPopupClosed(bool isDone)
	{
		if (!isDone)
			return;
		UserData.instance.ApplyDrops(IntegrationLibrary.instance.GetItem(IntegrationLibrary.BELVEMEX_ID).drops);
		UserData.instance.RemoveIntegration(IntegrationLibrary.BELVEMEX_ID);
		UserData.instance.Save();
		TALTETRA.RequestAdvertising.GetDrop(IntegrationLibrary.BELVEMEX_ID, null);
	}

	private void OnLevelClick(GameObject btn)
	{
		LevelLibItem level = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, Convert.ToInt32(btn.name.Substring("level_".Length)));
		UserData.instance.iLastLevelOpenedFromMap = level.id;
		if (UserData.instance.life.count > 0)
		{
			WindowsManager.instance.ShowStartLevel(level);
		}
		else
		{
			WindowsManager.instance.ShowNoLives();
			AudioManager.instance.Play("end_energy");
		}
	}

	private void OnPresentsClick(GameObject btn)
	{
		GlobalSceneManager.instance.ShowPresents();
	}

	private void OnBulbulyatorClick(GameObject btn)
	{
		WindowsManager.instance.ShowBulbulyator();
	}

	private void OnSettingsClick(GameObject btn)
	{
		WindowsManager.instance.ShowSettings();
	}

	private void UpdatePresentsCount()
	{
		presentsCountLabel.text = UserData.instance.viralityCount.ToString();
	}

	/// <summary>
	/// The bulbulyator button stays while its goal is active.
	/// </summary>
	public void CheckBulbylator()
	{
		bulbulyatorBtn.SetActive(UserData.instance.bulbulyatorActive);
		UpdateBulbulyatorCounter();
	}

	/// <summary>
	/// Shows how many of the three bulbulyator tasks are left.
	/// </summary>
	public void UpdateBulbulyatorCounter()
	{
		int left = 0;
		if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) != "true")
			left++;
		if (!UserData.instance.appRateDone)
			left++;
		if (!UserData.instance.shareFriendsDone)
			left++;
		bulbulyatorCounterLabel.text = left.ToString();
	}
}
