/*
 * Shows every friend group in one scrolling list. Start sets the all-friends active flag, hooks
 * the close button and opens the window. Once the window has opened, the mobile, social-only and
 * not-app friend lists are merged into one list and handed to the infinite list. Closing clears
 * the active flag and saves the invite limits to a file before the window closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AllFriendsWindowController : WindowController
{
	#region Fields
	[SerializeField]
	private GameObject closeBtn;

	[SerializeField]
	private AllFriendController itemPrefab;

	[SerializeField]
	private InfiniteListPopulator infiniteList;
	[SerializeField]
	private UILabel title;
	#endregion 

	#region Methods
	private void Awake()
	{
		title.text = LocaleManager.instance.GetItem("allfriend-title");
	}

	protected override void Start()
	{
		base.Start();

		GlobalSceneManager.AllFriendWinActive = true;

		UIEventListener.Get(closeBtn).onPress += OnCloseClick;

		Open();
	}

	protected override void OnOpened()
	{
		base.OnOpened();

		LoadItems();
	}

	private void LoadItems()
	{
		WindowsManager.instance.ShowLoading();
		List<BaseFriendData> api = new List<BaseFriendData>( FriendsManager.mobileFriends );
		List<BaseFriendData> social = new List<BaseFriendData>(FriendsManager.socialOnlyFriends);
		List<BaseFriendData> notapp = new List<BaseFriendData>(FriendsManager.notAppFriends);
		// The order of the AddRange calls sets the display order: mobile friends first, then
		// social-only, then not-app.
		List<BaseFriendData> mergedList = new List<BaseFriendData>();
		mergedList.AddRange(api);
		mergedList.AddRange(social);
		mergedList.AddRange(notapp);
		infiniteList.Load(new ArrayList(mergedList));
		WindowsManager.instance.HideLoading();
	}

	protected override void OnClosed()
	{
		base.OnClosed();
	}

	/// <summary>
	/// Acts on press-down, not release. The invite-limit data is written to a file under the
	/// persistent data path before Close runs, and the active flag is cleared first.
	/// </summary>
	private void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			GlobalSceneManager.AllFriendWinActive = false;
			FriendsManager.WriteDicToFile(FriendsManager.GetFriendsInviteLim(), FileManager.GetPersistentDataPath() + "/VK_NOTIFICATION/invite.dat");
			Close(false);
		}
	}
	#endregion
}
