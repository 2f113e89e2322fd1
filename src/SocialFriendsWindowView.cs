/*
 * Holds the top-players panel and the auth panel for one orientation and tracks which one is
 * current. Start hides both. SetTopPanel or SetAuthPanel activates one and makes it the Panel,
 * without changing the other's active state, so Panel is null until one of them runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialFriendsWindowView : MonoBehaviour
{
	[SerializeField] private ChampionsPanelController topPanel;
	[SerializeField] private AuthPanelController authPanel;

	private IAnimatedSocialPanel currentPanel;

	public IAnimatedSocialPanel Panel
	{
		get
		{
			return currentPanel;
		}
	}

	void Start()
	{
		topPanel.gameObject.SetActive(false);
		authPanel.gameObject.SetActive(false);
	}

	public void SetTopPanel()
	{
		topPanel.gameObject.SetActive(true);
		currentPanel = topPanel;
	}

	public void SetAuthPanel()
	{
		authPanel.gameObject.SetActive(true);
		currentPanel = authPanel;
	}

	public void LoadAllItemsToPanel(Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> playerDatasDictionary)
	{
		// Items always load into the top panel, whichever panel is current.
		topPanel.LoadAllItems(playerDatasDictionary);
	}
}
