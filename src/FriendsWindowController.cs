/*
 * Lists mobile and social-only friends in an infinite scrolling list once the window has opened.
 * Load stores a close callback, which runs when the window finishes closing. Load also stores a
 * public click callback that this class keeps but does not call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using Facebook;

public class FriendsWindowController : WindowController
{
	#region Fields
	[SerializeField]
	private GameObject closeBtn;

	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private InfiniteListPopulator infiniteList;

    Action onCloseCallback;
    public Action<string, FriendsWindowController> onClickCallback;
	#endregion 

	#region Methods
	protected override void Start()
	{
		base.Start();

		UIEventListener.Get(closeBtn).onPress += OnCloseClick;

		Open();
	}

	protected override void OnOpened()
	{
		base.OnOpened();

		LoadItems();
	}

	public void Load(Action onCloseCallback, Action<string, FriendsWindowController> onClickCallback)
	{
		this.onCloseCallback = onCloseCallback;
		this.onClickCallback = onClickCallback;
	}

	private void LoadItems()
	{
		WindowsManager.instance.ShowLoading();
		// These are the manager's own lists rather than copies. They are only read by AddRange, so
		// the merged list is new and the manager's lists stay unchanged.
		List<BaseFriendData> api = FriendsManager.mobileFriends;
		List<BaseFriendData> social = FriendsManager.socialOnlyFriends;
		List<BaseFriendData> mergedList = new List<BaseFriendData>();
		mergedList.AddRange(api);
		mergedList.AddRange(social);
		infiniteList.Load(new ArrayList(mergedList));

		WindowsManager.instance.HideLoading();
	}

	protected override void OnClosed()
	{
		// The close callback runs before base.OnClosed and may be null.
		if (onCloseCallback != null)
		{
			onCloseCallback();
		}

		base.OnClosed();
	}

	/// <summary>
	/// Acts on press-down rather than on release.
	/// </summary>
	private void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			Close(false);
		}
	}
	#endregion
}
