/*
 * Runs the daily bonus window. On start it advances or resets the player's five-day bonus grade
 * from the server time, fills both orientation views and opens. If invites are enabled and the
 * player is synchronized and online, it fetches invitable friends and offers one at random, shown
 * with their avatar. Continue grants and logs the day's drops, then either sends the optional
 * invite or exits. Closing saves UserData and runs the callback passed to Load.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using PFExtensions;
using TALTETRA;

using UnityEngine;

public class DailyBonusWindowController : PanelWindowController
{
	private DailyBonusWindowView portraitView;
	private DailyBonusWindowView landscapeView;
	[SerializeField]
	private UIToggle shareToggle;
	[SerializeField]
	private GameObject friendPanel;
	[SerializeField]
	private DownloadTexTop friendAvatar;
	[SerializeField]
	private GameObject closeBtn;
	[SerializeField]
	private GameObject continueBtn;
	private DateTime currentTime;
	private BaseFriendData viralityFriendData;
	private string friendId = string.Empty;
	private Action callback;

	/// <summary>
	/// Stores the action that OnClosed runs after saving.
	/// </summary>
	public void Load(Action callback)
	{
		this.callback = callback;
	}

	protected override void Start()
	{
		base.Start();
		portraitView = uiPortrait.GetComponent<DailyBonusWindowView>();
		landscapeView = uiLandscape.GetComponent<DailyBonusWindowView>();
		UIEventListener.Get(closeBtn).onClick += OnCloseClick;
		UIEventListener.Get(continueBtn).onClick += OnContinueClick;
		// All streak calculations use the server timestamp converted to a DateTime.
		currentTime = UserData.instance.serverTimestamp.TimestampToDateTime();
		// The friend panel starts hidden and appears only if the asynchronous friend fetch returns
		// someone.
		TurnOffFriendPanel();
		if (Controls.instance.daily_bonus_invite_enabled && SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true" && InternetHelper.Available())
		{
			FB.API("/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50)", Facebook.HttpMethod.GET, delegate(FBResult result)
			{
				// A null, failed or empty reply leaves the panel hidden and friendId empty, which
				// later skips the invite.
				if (result != null && result.Error == null && !(result.Text == string.Empty))
				{
					JToken jToken = JToken.Parse(result.Text);
					List<string> friendIds = new List<string>();
					List<string> avatarUrls = new List<string>();
					foreach (JToken item in jToken["data"])
					{
						friendIds.Add(item["id"].ToString());
						// Ids and avatar URLs are added in step, so one random index picks a
						// matching pair.
						avatarUrls.Add(item["picture"]["data"]["url"].ToString());
					}
					if (avatarUrls.Count != 0)
					{
						int index = UnityEngine.Random.Range(0, avatarUrls.Count);
						TurnOnFriendPanel();
						TurnOnFriendAvatar(avatarUrls[index]);
						friendId = friendIds[index];
					}
				}
			});
		}
		// More than two days since the window was last seen resets the streak to day 1. Otherwise,
		// more than one day since the last increase moves the grade up, wrapping from 5 back to 1.
		// For example, grade 3 last seen 1.5 days ago and last increased 1.2 days ago becomes 4.
		if ((currentTime - UserData.instance.dailyBonusLastSeen).TotalDays > 2.0)
		{
			UserData.instance.dailyBonusGrade = 1;
			UserData.instance.dailyBonusLastInc = currentTime;
		}
		else if ((currentTime - UserData.instance.dailyBonusLastInc).TotalDays > 1.0)
		{
			if (UserData.instance.dailyBonusGrade < 5)
			{
				UserData.instance.dailyBonusGrade++;
			}
			else
			{
				UserData.instance.dailyBonusGrade = 1;
				UserData.instance.dailyBonusLastInc = currentTime;
			}
			UserData.instance.dailyBonusLastInc = currentTime;
		}
		// Last seen is stamped on every opening, so opening again within a day neither advances
		// nor resets the grade.
		UserData.instance.dailyBonusLastSeen = currentTime;
		portraitView.SetBonusItems();
		landscapeView.SetBonusItems();
		Open();
	}

	protected override void OnOrientationChanged()
	{
		// Before the first open, an orientation change skips the base coroutine: the tweens
		// restart at once, the panel is shown and the window is marked as opened.
		if (isOpened)
		{
			base.OnOrientationChanged();
			return;
		}
		System.Array.ForEach(base.animatorsList, f => f.Restart());
		base.changebaleObjectsPanel.alpha = 1f;
		isOpened = true;
	}

	private void OnContinueClick(GameObject obj)
	{
		// The button's collider is turned off first, so a second tap cannot grant the drops again.
		TurnOffContinueBtn();
		UserData.instance.dailyBonusLastTaken = currentTime;
		int dailyBonusGrade = UserData.instance.dailyBonusGrade;
		UserData.instance.ApplyDrops(DailyBonusLibrary.instance.GetItemByDay(dailyBonusGrade).drops);
		// Each boost is logged with its library id and count, and second currency is logged under
		// item id 0.
		foreach (BoostDropItem boostItem in DailyBonusLibrary.instance.GetItemByDay(dailyBonusGrade).drops.GetBoostItems())
		{
			LogTable.AddTransactionGifts(LogTable.TransactionType.DAILY_BONUS, boostItem.libItem, boostItem.count);
		}
		if (DailyBonusLibrary.instance.GetItemByDay(dailyBonusGrade).drops.GetCurrency2Count() > 0)
		{
			LogTable.AddTransactionGifts(LogTable.TransactionType.DAILY_BONUS, 0, DailyBonusLibrary.instance.GetItemByDay(dailyBonusGrade).drops.GetCurrency2Count());
		}
		// The invite is sent only when a friend was found and the share toggle is on; the loading
		// indicator then stays up until OnRequest hides it.
		if (friendId != string.Empty && shareToggle.value)
		{
			FB.AppRequest(LocaleManager.instance.GetItem("come-play"), new string[]
			{
				friendId
			}, null, null, null, string.Empty, string.Empty, OnRequest);
			WindowsManager.instance.ShowLoading();
		}
		else
		{
			AnimateForExit();
		}
	}

	private void OnCloseClick(GameObject obj)
	{
		AnimateForExit();
	}

	private void OnRequest(FBResult result)
	{
		// The invite reward is paid only when the reply carries a request id, as a sent request does.
		if (result != null && result.Error == null && !string.IsNullOrEmpty(result.Text) && JToken.Parse(result.Text)["request"] != null)
		{
			LogTable.AddTransactionPlatformAction(ViralityLibrary.instance.GetByType(4).id, false, UserData.instance.socialID, friendId, "send");
			UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(CurrencyType.MONEY).name, Controls.instance.daily_bonus_invite_reward);
			LogTable.AddTransactionGifts(LogTable.TransactionType.VIRALITY, 0, Controls.instance.daily_bonus_invite_reward);
		}
		WindowsManager.instance.HideLoading();
		AnimateForExit();
	}

	protected override void OnClosed()
	{
		// Saving after the base close stores the grade, timestamps and granted drops before the
		// callback runs.
		base.OnClosed();
		UserData.instance.Save();
		if (callback != null)
		{
			callback();
		}
	}

	private void TurnOnFriendPanel()
	{
		friendPanel.SetActive(true);
	}

	private void TurnOffFriendPanel()
	{
		friendPanel.SetActive(false);
	}

	private void TurnOnFriendAvatar(string url)
	{
		friendAvatar.url = url;
		friendAvatar.gameObject.SetActive(true);
	}

	private void TurnOffContinueBtn()
	{
		continueBtn.collider.enabled = false;
	}
}
