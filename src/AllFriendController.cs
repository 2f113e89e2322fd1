using UnityEngine;
using Newtonsoft.Json.Linq;
using PFExtensions;

/// <summary>
/// One friend of the friends window: a friend with the game is sent a life or asked for one, a
/// friend without it is invited, once until the invite limit FriendsManager keeps runs out.
/// </summary>
public class AllFriendController : MonoBehaviour
{
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private DownloadTexTop avatar;
	[SerializeField]
	private GameObject sendBtn;
	[SerializeField]
	private GameObject askBtn;
	[SerializeField]
	private GameObject inviteBtn;

	private BaseFriendData friend;

	/// <summary>
	/// Called by the list for each friend it shows.
	/// </summary>
	public void Load(BaseFriendData friend)
	{
		this.friend = friend;
		nameLabel.text = friend.firstName + " " + friend.lastName;
		nameLabel.CheckFriendsNameHasNotSupportedSymbols();
		avatar.url = friend.avatarUrl;

		FriendData appFriend = friend as FriendData;
		sendBtn.SetActive(appFriend != null);
		askBtn.SetActive(appFriend != null);
		inviteBtn.SetActive(appFriend == null);
		if (appFriend != null && !appFriend.canSendLife)
			SetButtonEnabled(sendBtn, false);
		if (FriendsManager.GetInviteFriends().Contains(friend.soicalID))
			SetButtonEnabled(inviteBtn, false);

		UIEventListener.Get(sendBtn).onClick += OnSendClick;
		UIEventListener.Get(askBtn).onClick += OnAskClick;
		UIEventListener.Get(inviteBtn).onClick += OnInviteClick;
	}

	/// <summary>
	/// The requests of a day are limited (UserData.sendRequestCount against Controls.sendRequestLimit).
	/// </summary>
	private bool CanSend()
	{
		if (UserData.instance.sendRequestCount < Controls.instance.sendRequestLimit)
			return true;
		Debug.Log("YOU EXCEEDED REQUEST DAILY LIMIT");
		return false;
	}

	private void OnSendClick(GameObject btn)
	{
		if (!CanSend())
			return;
		ViralityLibItem vir = ViralityLibrary.instance.GetByType(14);
		TALTETRA.RequestVirality.GiveLife(friend.soicalID, null);
		LogTable.AddTransactionPlatformAction(vir.id, true, UserData.instance.socialID, friend.soicalID, "send");
		FB.AppRequest(vir.wallMessage, Facebook.OGActionType.Send, "YOUR_FACEBOOK_APP_ID", new string[] { friend.soicalID }, string.Empty, string.Empty, null);
		UserData.instance.sendRequestCount++;
		((FriendData)friend).canSendLife = false;
		SetButtonEnabled(sendBtn, false);
	}

	private void OnAskClick(GameObject btn)
	{
		if (!CanSend())
			return;
		ViralityLibItem vir = ViralityLibrary.instance.GetByType(15);
		TALTETRA.RequestVirality.AskLife(friend.soicalID, null);
		LogTable.AddTransactionPlatformAction(vir.id, true, UserData.instance.socialID, friend.soicalID, "ask");
		FB.AppRequest(vir.wallMessage, Facebook.OGActionType.AskFor, "YOUR_OG_OBJECT_ID", new string[] { friend.soicalID }, string.Empty, string.Empty, null);
		UserData.instance.sendRequestCount++;
		SetButtonEnabled(askBtn, false);
	}

	private void OnInviteClick(GameObject btn)
	{
		if (CanSend())
			FB.AppRequest(LocaleManager.instance.GetItem("come-play"), new string[] { friend.soicalID }, null, null, null, string.Empty, string.Empty, OnInviteDone);
	}

	/// <summary>
	/// Only an answer with a request id counts as sent; the friend then waits out the invite limit.
	/// </summary>
	private void OnInviteDone(FBResult result)
	{
		if (result.Error != null || JToken.Parse(result.Text)["request"] == null)
			return;
		FriendsManager.AddToInviteList(friend.soicalID, PFExtension.GetTimestamp());
		LogTable.AddTransactionPlatformAction(ViralityLibrary.instance.GetByType(4).id, false, UserData.instance.socialID, friend.soicalID, "send");
		UserData.instance.sendRequestCount++;
		SetButtonEnabled(inviteBtn, false);
	}

	private void SetButtonEnabled(GameObject button, bool enabled)
	{
		NguiHelper.setButtonEnabled(button.GetComponent<UIButton>(), enabled);
	}
}
