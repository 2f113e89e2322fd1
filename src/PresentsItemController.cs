/*
 * Drives one gift-list entry that exists twice, as a landscape and a portrait PresentsItemView,
 * and passes each setter call to both so either layout is current when shown. Start caches the two
 * views, shows the one matching the current screen orientation and subscribes to the parent
 * OrientationController to swap them later; OnDestroy unsubscribes. Each frame it counts down to
 * expireTime and writes the remaining time into both views. SetupButtonForSystem and
 * SetDescription pick icons and labels from string codes for the action and the gift type.
 */
using System;
using TALTETRA;
using PFExtensions;
using UnityEngine;

public class PresentsItemController : MonoBehaviour
{
	private const string ACTION_GIVE = "give";
	
	private const string ACTION_ASK = "ask";
	
	/// <summary>
	/// Gift type "0" means a boost; any other value, including an empty string, is treated as a
	/// life.
	/// </summary>
	private const string BOOST_TYPE_GIFT = "0";

	/// <summary>
	/// Timestamp in the same units as PFExtension.GetTimestamp, which Update subtracts to get the
	/// seconds left.
	/// </summary>
	public int expireTime;

	public bool timeExpired;

	public int viralityID;

	[SerializeField]
	private GameObject uiLandscape;

	[SerializeField]
	private GameObject uiPortrait;

	private PresentsItemView viewLandscape;

	private PresentsItemView viewPortrait;

	public string notificationID = string.Empty;

	public string friend_id = string.Empty;

	private void Start()
	{
		viewLandscape = uiLandscape.GetComponent<PresentsItemView>();
		viewPortrait = uiPortrait.GetComponent<PresentsItemView>();
		FirstCheckOrientation();
		// A parent OrientationController is required here, since the result is used without a null
		// check, unlike in OnDestroy.
		OrientationController orientationController = gameObject.GetComponentInParent<OrientationController>();
		orientationController.ToLandscapeEvent += OnChangeOrientationToLandscape;
		orientationController.ToPortraitEvent += OnChangeOrientationToPortrait;
	}

	private void Update()
	{
		// For example, expireTime 1000 and a current timestamp of 940 give 60 seconds left.
		int secondsLeft = expireTime - PFExtension.GetTimestamp();
		if (secondsLeft < 0 && !timeExpired)
		{
			timeExpired = true;
		}
		else
		{
			viewLandscape.SetLeftedGiftTime(PFExtension.SecondsToTime(secondsLeft, true, true, true));
			viewPortrait.SetLeftedGiftTime(PFExtension.SecondsToTime(secondsLeft, true, true, true));
		}
	}

	public void SetTimeToExpire(int creationTime, int serverTime, int viralityPeriod)
	{
		// Expiry is the creation time plus the global virality lifetime from Controls; creation
		// 1000 with a lifetime of 86400 gives 87400.
		expireTime = creationTime + Controls.instance.viralityLifetime;
	}

	public void SetAvatar(string avatarUrl)
	{
		viewLandscape.SetUserAvatar(avatarUrl);
		viewPortrait.SetUserAvatar(avatarUrl);
	}

	public void SetSystemAvatar(Texture systemTex)
	{
		viewLandscape.SetSystemAvatar(systemTex);
		viewPortrait.SetSystemAvatar(systemTex);
	}

	public void SetSystemLabels(string message)
	{
		viewLandscape.SetSystemLabels(message);
		viewPortrait.SetSystemLabels(message);
	}

	public void SetUserMessage()
	{
		viewLandscape.TurnOnUserMessage();
		viewPortrait.TurnOnUserMessage();
	}

	public void SetupButtonForSystem(string iconName, string giftType)
	{
		if (giftType == BOOST_TYPE_GIFT)
		{
			viewLandscape.SetIconForBoost(iconName);
			viewPortrait.SetIconForBoost(iconName);
		}
		else
		{
			viewLandscape.SetIconForLife();
			viewPortrait.SetIconForLife();
		}
	}

	public void SetDescription(string actionType, string giftType)
	{
		// An action that is neither "give" nor "ask" matches no branch and leaves the labels
		// unchanged.
		if (actionType == ACTION_GIVE && giftType == BOOST_TYPE_GIFT)
		{
			viewLandscape.SetLabelForGiveGift();
			viewPortrait.SetLabelForGiveGift();
		}
		else if (actionType == ACTION_GIVE && giftType != BOOST_TYPE_GIFT)
		{
			viewLandscape.SetLabelForGiveLife();
			viewPortrait.SetLabelForGiveLife();
		}
		else if (actionType == ACTION_ASK && giftType == BOOST_TYPE_GIFT)
		{
			viewLandscape.SetLabelForAskGift();
			viewPortrait.SetLabelForAskGift();
		}
		else if (actionType == ACTION_ASK && giftType != BOOST_TYPE_GIFT)
		{
			viewLandscape.SetLabelForAskLife();
			viewPortrait.SetLabelForAskLife();
		}
	}

	public void SetFriendNameLabel(string firstName, string lastName)
	{
		viewLandscape.SetFriendNameLabel(firstName, lastName);
		viewPortrait.SetFriendNameLabel(firstName, lastName);
	}

	private void FirstCheckOrientation()
	{
		// Unknown and AutoRotation fall back to the landscape layout; every other orientation
		// shows portrait.
		switch (Screen.orientation)
		{
		case ScreenOrientation.Unknown:
		case ScreenOrientation.LandscapeLeft:
		case ScreenOrientation.LandscapeRight:
		case ScreenOrientation.AutoRotation:
			OnChangeOrientationToLandscape(this, EventArgs.Empty);
			break;
		default:
			OnChangeOrientationToPortrait(this, EventArgs.Empty);
			break;
		}
	}

	private void OnChangeOrientationToLandscape(object sender, EventArgs e)
	{
		uiLandscape.SetActive(true);
		uiPortrait.SetActive(false);
	}

	private void OnChangeOrientationToPortrait(object sender, EventArgs e)
	{
		uiLandscape.SetActive(false);
		uiPortrait.SetActive(true);
	}

	private void OnDestroy()
	{
		OrientationController orientationController = gameObject.GetComponentInParent<OrientationController>();
		if (orientationController != null)
		{
			orientationController.ToLandscapeEvent -= OnChangeOrientationToLandscape;
			orientationController.ToPortraitEvent -= OnChangeOrientationToPortrait;
		}
	}
}
