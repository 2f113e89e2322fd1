/*
 * Shows up to three top players as cup-ranked rows and lets the player send lives to every listed
 * friend at once. LoadAllItems fills rows from a dictionary keyed by place, trying places 0 to 2
 * in order and skipping any that are missing. It also collects every id other than "self" for the
 * send-all button. Animate lays out the grid first and then restarts each slide tween with one
 * axis pinned to the current position. Awake hides all rows and the send-all button, and they
 * appear only once data is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ChampionsPanelController : MonoBehaviour, IAnimatedSocialPanel
{
	public const float waitingInterval = 0.06f;

	private const string goldCupSprite = "ico_gold";
	private const string silverCupSprite = "ico_silver";
	private const string bronzeCupSprite = "ico_bronze";

	private const string goldBorderSprite = "avatar_03";
	private const string silverBorderSprite = "avatar_04";
	private const string bronseBorderSprite = "avatar_05";

	[SerializeField] protected UIGrid grid;

    [SerializeField] protected GameObject sendAllBtn;

	[SerializeField] protected TweenPosition[] animatorsList;
	[SerializeField] protected TweenPosition[] itemsList;

	[SerializeField] private bool isLandscape;

	private List<ChampionPanelItemController> currentItemsList = new List<ChampionPanelItemController>();
	/// <summary>
	/// Friend ids targeted by the send-all button. The list is rebuilt on every LoadAllItems call.
	/// </summary>
	private List<string> waitSendUserID = new List<string>();

	private bool alreadyAnimated;

    public static readonly int ITEM_HALF_HEIGHT = 100;
    public static readonly int MAX_ITEMS_COUNT = 3;

	void Awake()
	{
		Array.ForEach(itemsList, f => f.gameObject.SetActive(false));
        sendAllBtn.gameObject.SetActive(false);
	}

	void Start()
	{
		transform.localPosition = Vector3.zero;

		UIEventListener.Get(sendAllBtn).onClick += OnSendAllClick;
	}

	public void Animate()
	{
		StartCoroutine(AnimateCoroutine());
	}

	private IEnumerator AnimateCoroutine()
	{
		// Waiting a frame before and after Reposition lets the grid finish its layout, so the
		// tweens below read the positions the grid set.
		yield return new WaitForEndOfFrame();
		grid.Reposition();
		yield return new WaitForEndOfFrame();

		Array.ForEach(animatorsList, f => 
		{
			// In landscape both tween ends take the current y, so the tween moves only along x.
			// Portrait pins x instead and moves along y.
			if (isLandscape)
			{
				f.from.y = f.to.y = f.gameObject.transform.localPosition.y;
			}
			else
			{
				f.from.x = f.to.x = f.gameObject.transform.localPosition.x;
			}
			

			f.Restart();
		});
	}

	public void TurnGameObjectOn()
	{
		gameObject.SetActive(true);
	}

	public void TurnGameObjectOff()
	{
		gameObject.SetActive(false);
	}
	
	public void LoadAllItems(Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> playerDatasDictionary)
	{
		currentItemsList.Clear();
		waitSendUserID.Clear();
		// Index i is cast to Places, so place 0 fills row 0 with the gold sprites, 1 gets silver
		// and 2 gets bronze. A place absent from the dictionary leaves its row untouched.
		for (int i = 0; i < MAX_ITEMS_COUNT; ++i)
		{
			SocialFriendsTopPlayerData.Places place = (SocialFriendsTopPlayerData.Places)i;

			if (playerDatasDictionary.ContainsKey(place))
			{
				LoadItem(i, playerDatasDictionary[place].userID, playerDatasDictionary[place].isUserMobile, playerDatasDictionary[place].name, playerDatasDictionary[place].avatarURL, playerDatasDictionary[place].score);
			}
		}

       	// The send-all button is shown after every load, whatever number of rows were filled.
       	sendAllBtn.gameObject.SetActive(true);
	}

	private void LoadItem(int currentNum, string userID, bool isUserMobile, string userName, string avatarUrl, int points)
	{
		itemsList[currentNum].gameObject.SetActive(true);
		ChampionPanelItemController championController = itemsList[currentNum].GetComponent<ChampionPanelItemController>();
		// LoadAllItems clears these lists before the items are appended.
		currentItemsList.Add(championController);

		championController.SetUserID(userID);
		championController.SetName(userName);
		championController.SetAvatar(avatarUrl);
		championController.SetPoints(points);

		// Any index other than 0 or 1 gets the bronze cup and border.
		if (currentNum == 0)
		{
			championController.SetCup(goldCupSprite);
			championController.SetBorder(goldBorderSprite);
		}
		else if (currentNum == 1)
		{
			championController.SetCup(silverCupSprite);
			championController.SetBorder(silverBorderSprite);
		}
		else
		{
			championController.SetCup(bronzeCupSprite);
			championController.SetBorder(bronseBorderSprite);
		}

		// The player's own row is left out of the send-all list.
		if (userID != "self")
		{
			waitSendUserID.Add(userID);
		}
		else{
		}
	}

	private void OnSendAllClick(GameObject btn)
	{
		if (waitSendUserID != null)
		{
			ViralityLibItem vir = ViralityLibrary.instance.GetByType(14);
			// Each listed friend gets a logged transaction and a life. A single app request then
			// carries all the ids together.
			foreach (string friendID in waitSendUserID)
			{
				LogTable.AddTransactionPlatformAction(vir.id, true, UserData.instance.socialID, friendID, "send");
				TALTETRA.RequestVirality.GiveLife(friendID, null);
			}
			FB.AppRequest(vir.wallMessage, Facebook.OGActionType.Send, "YOUR_FACEBOOK_APP_ID", waitSendUserID.ToArray(), string.Empty, string.Empty, null);
		}
	}
}
