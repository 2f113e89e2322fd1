/*
 * Gift inbox screen: after a short delay it checks the network and the FB platform, fetches the
 * virality list from the server and creates one PresentsItemController per entry, filling each in
 * a later frame. Accept actions registered through AddGetAllActionInList are kept per orientation
 * so the get-all button runs those of the visible layout. Ids collected in acceptIds and cancelIds
 * are sent to the server in one batch when the screen is destroyed, if online on the FB platform.
 * The splash is hidden once CheckNeedHideSplash has been called twice. A static path counts
 * still-live gifts for UserData without building the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Facebook;
using PFExtensions;
using Newtonsoft.Json.Linq;
using TALTETRA;
using UnityEngine;

public class PresentsUI : ScrollableUI
{
	/// <summary>
	/// The first call leaves the counter at 1 and keeps the splash; the second reaches 2 and hides
	/// it.
	/// </summary>
	private const int NEED_HIDE_SPLASH = 2;

	private const string SYSTEM_USER = "0";

	[SerializeField]
	private GameObject itemGridPrototype;

	[SerializeField]
	private UILabel exceptionLabel;

	[SerializeField]
	private Texture avatarSystemUser;

	[SerializeField]
	private GameObject getAllButton;

	private int canHideSplash;

	public List<PresentsItemButtonsActions> landscapeGetAllActionList = new List<PresentsItemButtonsActions>();

	public List<PresentsItemButtonsActions> portraitGetAllActionList = new List<PresentsItemButtonsActions>();

	public List<string> acceptIds = new List<string>();

	public List<string> cancelIds = new List<string>();

	/// <summary>
	/// When set, the network and platform checks are skipped and the fetched list is replaced by
	/// HUDWidget.mail's data; OnDestroy resets it.
	/// </summary>
	public static bool testMail = false;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(getAllButton).onClick += OnGetAllButtonClick;
		// Orientation handling stays off until OnLoaded turns it back on after the items are
		// created.
		orientationController.enabled = false;
		StartCoroutine(CheckServerConnection());
	}

	protected override void Start()
	{
		base.Start();
		exceptionLabel.enabled = false;
		AudioManager.instance.RemoveMusic("level");
		if (!AudioManager.instance.HasMusic("map"))
		{
			GameObject entity = AudioManager.instance.PlayLooped("map_theme_1_1", true, AudioManager.instance.gameObject);
			AudioManager.instance.AddMusic("map", entity);
		}
	}

	protected override void OnDestroy()
	{
		testMail = false;
		GlobalSceneManager.PresentWinActive = false;
		SendRequestOnServer();
		base.OnDestroy();
	}

	protected override IEnumerator ChangeOrientationCoroutine()
	{
		GlobalSceneManager.instance.ShowSplash();
		HideAnimatedElements();
		// The grid is repositioned while the splash covers it, halfway through the splash time; a
		// 1-second splash gives two 0.5-second waits.
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 2f);
		ResetScrollView();
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 2f);
		CheckNeedHideSplash();
		Array.ForEach(animatorsList, delegate(TweenPosition f)
		{
			f.Restart();
		});
		ShowAnimatedElements();
	}

	private IEnumerator OnLoaded()
	{
		// Five end-of-frame waits place this after the per-item fill coroutines, which wait only
		// one, before orientation handling resumes.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		orientationController.enabled = true;
		if (GetLeftedItemGridCount() == 0)
		{
			TurnOffGetAllButton();
		}
		CheckNeedHideSplash();
	}

	private void CheckNeedHideSplash()
	{
		// The counter only grows, so once it has reached two every later orientation change also
		// hides the splash at its end.
		canHideSplash++;
		if (canHideSplash >= NEED_HIDE_SPLASH)
		{
			GlobalSceneManager.instance.HideSplash();
			scrollViewAnimator.AnimateToCurrentPosition(new Vector2(0f, -Screen.height * Ratio), 0f, 0.25f);
		}
	}

	private IEnumerator CheckServerConnection()
	{
		yield return new WaitForSeconds(0.2f);
		// Checks run in order: no network shows the connection message, a non-FB platform shows
		// the authorization message, and only otherwise are items loaded.
		if (!InternetHelper.Available() && !testMail)
		{
			exceptionLabel.text = LocaleManager.instance.GetItem("check-network-connection");
			exceptionLabel.enabled = true;
		}
		else if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform) != "fb" && !testMail)
		{
			exceptionLabel.text = LocaleManager.instance.GetItem("authorization-required");
			exceptionLabel.enabled = true;
		}
		else
		{
			exceptionLabel.enabled = false;
			LoadItems();
		}
	}

	private void OnGetAllButtonClick(GameObject btn)
	{
		InvokeAcceptActionsFromList();
	}

	public void TurnOffGetAllButton()
	{
		getAllButton.collider.enabled = false;
		getAllButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
	}

	public void AddGetAllActionInList(bool isLandscape, PresentsItemButtonsActions actions)
	{
		if (isLandscape)
		{
			landscapeGetAllActionList.Add(actions);
		}
		else
		{
			portraitGetAllActionList.Add(actions);
		}
	}

	public void RemoveGetAllActionFromList(bool isLandscape, PresentsItemButtonsActions actions)
	{
		if (isLandscape)
		{
			landscapeGetAllActionList.Remove(actions);
		}
		else
		{
			portraitGetAllActionList.Remove(actions);
		}
	}

	public void InvokeAcceptActionsFromList()
	{
		// Only the list matching the current orientation is run; the other list's actions are not
		// invoked.
		if (orientationController.IsLandscape())
		{
			foreach (PresentsItemButtonsActions landscapeGetAllAction in landscapeGetAllActionList)
			{
				landscapeGetAllAction.acceptAction();
			}
		}
		else
		{
			foreach (PresentsItemButtonsActions portraitGetAllAction in portraitGetAllActionList)
			{
				portraitGetAllAction.acceptAction();
			}
		}
	}

	public void InvokeAcceptWithoutAlertActionsFromList(bool isLandscape)
	{
		if (isLandscape)
		{
			foreach (PresentsItemButtonsActions landscapeGetAllAction in landscapeGetAllActionList)
			{
				landscapeGetAllAction.acceptWithoutAlertAction();
			}
		}
		else
		{
			foreach (PresentsItemButtonsActions portraitGetAllAction in portraitGetAllActionList)
			{
				portraitGetAllAction.acceptWithoutAlertAction();
			}
		}
	}

	private void LoadItems()
	{
		RequestVirality.Get(OnViralityItemsGet);
	}

	private void OnViralityItemsGet(Request.ResponseStatus status, string response)
	{
		// The screen may be destroyed before the response arrives; a null grid ends the callback.
		if (itemsGrid == null)
		{
			return;
		}
		if (status == Request.ResponseStatus.ERROR)
		{
			return;
		}
		JToken jToken = JToken.Parse(response);
		// A payload with an error field is dropped the same way as a transport error.
		if (jToken["response"]["error"] != null)
		{
			return;
		}
		if (testMail)
		{
			jToken = HUDWidget.mail.ResponseMail();
		}
		JArray jArray = (JArray)jToken["response"]["data"];
		// The count stored here includes expired entries, unlike the one from the static
		// OnViralityGet path.
		UserData.instance.viralityCount = jArray.Count;
		foreach (JToken item in jArray)
		{
			PresentsItemController goItem = NGUITools.AddChild(itemsGrid.gameObject, itemGridPrototype).GetComponent<PresentsItemController>();
			StartCoroutine(LoadAllDataFromJTokenToItem(item, goItem));
		}
		// Runs right after the children are added, so the no-gifts label appears only for an empty
		// data array.
		CheckIsGridNull();
		StartCoroutine(OnLoaded());
	}

	private IEnumerator LoadAllDataFromJTokenToItem(JToken token, PresentsItemController goItem)
	{
		yield return new WaitForEndOfFrame();
		JObject jToken = (JObject)token;
		int viralityID = (int)jToken.GetValue("virality_id");
		goItem.viralityID = viralityID;
		string notificationID = jToken.GetValue("id").ToString();
		goItem.notificationID = notificationID;
		string userID = jToken.GetValue("from_user_id").ToString();
		goItem.friend_id = userID;
		ViralityLibItem libItem = ViralityLibrary.instance.GetItem(viralityID);
		// Entries from user id "0" are system gifts: fixed avatar, boost-type button with the icon
		// name's 75x75 swapped for 256x256, and localized text instead of a friend name.
		if (userID == SYSTEM_USER)
		{
			goItem.SetSystemAvatar(avatarSystemUser);
			goItem.SetupButtonForSystem(libItem.drops.GetIcon().Replace("75x75", "256x256"), "0");
			goItem.SetSystemLabels(LocaleManager.instance.GetItem(libItem.viralityText));
		}
		else
		{
			string actionStatus = jToken.GetValue("action").ToString();
			// An empty gift type is not "0", so user gifts always get the life icon and the
			// give-life or ask-life wording.
			goItem.SetupButtonForSystem(libItem.drops.GetIcon(), string.Empty);
			goItem.SetDescription(actionStatus, string.Empty);
			BaseFriendData friend = FriendsManager.GetBySocialID(userID);
			if (userID != SYSTEM_USER && friend != null)
			{
				goItem.SetFriendNameLabel(friend.firstName, friend.lastName);
				if (!string.IsNullOrEmpty(friend.avatarUrl))
				{
					string avatarLink = friend.avatarUrl;
					goItem.SetAvatar(avatarLink);
				}
			}
			goItem.SetUserMessage();
		}
		// Creation is moved five seconds earlier before expiry is computed, the same shift
		// OnViralityGet applies.
		goItem.SetTimeToExpire((int)jToken.GetValue("creation") - 5, 0, 0);
	}

	private void SendRequestOnServer()
	{
		if (!InternetHelper.Available())
		{
			return;
		}
		if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform) != "fb")
		{
			return;
		}
		if (acceptIds.Count != 0)
		{
			// Ids are joined with commas, e.g. ["12","15"] becomes "12,15", and sent without a
			// callback.
			string acceptVIDs = string.Join(",", acceptIds.ToArray());
			RequestVirality.Accept(acceptVIDs, null);
		}
		if (cancelIds.Count != 0)
		{
			string cancelVIDs = string.Join(",", cancelIds.ToArray());
			RequestVirality.Cancel(cancelVIDs, null);
		}
	}

	public static void GetPresentsCount()
	{
		if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform) != "fb")
		{
			return;
		}
		if (!InternetHelper.Available())
		{
			return;
		}
		RequestVirality.Get(OnViralityGet);
	}

	private static void OnViralityGet(Request.ResponseStatus status, string response)
	{
		// Anything but SUCCESS is ignored.
		if (status != Request.ResponseStatus.SUCCESS)
		{
			return;
		}
		JToken jToken = JToken.Parse(response);
		if (jToken["response"]["error"] != null)
		{
			return;
		}
		JArray jArray = (JArray)jToken["response"]["data"];
		int liveCount = 0;
		foreach (JToken item in jArray)
		{
			JObject jObject = (JObject)item;
			// Only entries with time left are counted: creation 1005, lifetime 100 and now 1050
			// give expiry 1100 and 50 seconds left.
			int creation = (int)jObject.GetValue("creation") - 5;
			int expireTime = creation + Controls.instance.viralityLifetime;
			int secondsLeft = expireTime - PFExtension.GetTimestamp();
			if (secondsLeft > 0)
			{
				liveCount++;
			}
		}
		UserData.instance.viralityCount = liveCount;
	}

	public int GetLeftedItemGridCount()
	{
		return itemsGrid.transform.childCount;
	}

	public void ResortGrid(float boundCondition)
	{
		// Moves every child whose local y is below boundCondition up by one cell height in 0.25
		// seconds; an empty child list shows the no-gifts label first.
		BetterList<Transform> childList = itemsGrid.GetChildList();
		if (childList.size == 0)
		{
			Debug.LogWarning("ARRAY SIZE IS NULL");
			exceptionLabel.enabled = true;
			exceptionLabel.text = LocaleManager.instance.GetItem("no-gifts");
		}
		foreach (Transform item in childList)
		{
			if (item.localPosition.y < boundCondition)
			{
				TweenPosition.Begin(item.gameObject, 0.25f, item.transform.localPosition + new Vector3(0f, itemsGrid.cellHeight, 0f));
			}
		}
	}

	private void CheckIsGridNull()
	{
		BetterList<Transform> childList = itemsGrid.GetChildList();
		if (childList.size == 0)
		{
			exceptionLabel.enabled = true;
			exceptionLabel.text = LocaleManager.instance.GetItem("no-gifts");
		}
	}

	public void ApplyDrop(ViralityLibItem libItem, string friendID)
	{
		UserData.instance.ApplyDrops(libItem.drops);
		UserData.instance.Save();
		// A giveViralityID of zero means no follow-up request is sent.
		if (libItem.giveViralityID != 0)
		{
			ViralityLibItem item = ViralityLibrary.instance.GetItem(libItem.giveViralityID);
			// The friend-name placeholder in the localized text gets the player's first name; any
			// closing brace left over starts the bracket cleanup below.
			string text = Regex.Replace(LocaleManager.instance.GetItem(item.viralityText), "{friend.name}", UserData.instance.firstName);
			if (text.Contains("}"))
			{
				// Sex codes "2" and "0" drop bracketed segments entirely; other codes replace each
				// with a fixed string.
				if (UserData.instance.sex == "2" || UserData.instance.sex == "0")
				{
					text = Regex.Replace(text, "\\[([^]]*)\\]", string.Empty);
				}
				else
				{
					text = Regex.Replace(text, "\\[([^]]*)\\]", "�");
				}
				// Braces and colons are then removed from the text as plain characters.
				text = text.Replace("{", string.Empty);
				text = text.Replace(":", string.Empty);
				text = text.Replace("}", string.Empty);
			}
			FB.AppRequest(text, OGActionType.AskFor, "YOUR_OG_OBJECT_ID", new string[1] { friendID }, string.Empty, string.Empty, null);
		}
	}
}
