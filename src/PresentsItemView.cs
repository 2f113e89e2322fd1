/*
 * Holds the widgets of one gift-list entry in a single orientation and switches them between a
 * system-message layout and a user-message layout. The icon setters pick a life or boost icon and
 * show the give button label; the description setters then set the text and, for ask requests,
 * swap the give button label for the ask one, so the description call has to come after the icon
 * call.
 */
using UnityEngine;

public class PresentsItemView : MonoBehaviour
{
	[SerializeField]
	private GameObject avatarGameObject;

	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private UILabel timeLabel;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private GameObject systemMessageLabel;

	[SerializeField]
	private GameObject userMessageGameObject;

	[SerializeField]
	private GameObject lifeIconGameObject;

	[SerializeField]
	private GameObject boostIconGameObject;

	[SerializeField]
	private GameObject userMassegGiveButtonLabel;

	[SerializeField]
	private GameObject userMassegAskButtonLabel;

	public void SetUserAvatar(string avatarUrl)
	{
		// The avatar object is switched off and back on around the URL assignment, so its
		// components go through disable and enable with the new URL already in place.
		avatarGameObject.SetActive(false);
		avatarGameObject.GetComponent<DownloadTexTop>().url = avatarUrl;
		avatarGameObject.SetActive(true);
	}

	public void SetSystemAvatar(Texture systemTex)
	{
		avatarGameObject.GetComponent<DownloadTexTop>().enabled = false;
		avatarGameObject.GetComponent<UITexture>().mainTexture = systemTex;
	}

	public void TurnOnUserMessage()
	{
		systemMessageLabel.SetActive(false);
		userMessageGameObject.SetActive(true);
	}

	public void SetSystemLabels(string message)
	{
		userMessageGameObject.SetActive(false);
		systemMessageLabel.SetActive(true);
		systemMessageLabel.GetComponent<UILabel>().text = message;
	}

	public void SetIconForLife()
	{
		boostIconGameObject.SetActive(false);
		lifeIconGameObject.SetActive(true);
		userMassegGiveButtonLabel.SetActive(true);
		userMassegAskButtonLabel.SetActive(false);
	}

	public void SetIconForBoost(string iconName)
	{
		userMassegGiveButtonLabel.SetActive(true);
		userMassegAskButtonLabel.SetActive(false);
		lifeIconGameObject.SetActive(false);
		boostIconGameObject.SetActive(true);
		boostIconGameObject.GetComponent<UISprite>().spriteName = iconName;
	}

	public void SetLabelForGiveGift()
	{
		userMassegGiveButtonLabel.SetActive(true);
		// The text is looked up by key in the locale table, so the visible wording follows the
		// current language.
		descriptionLabel.text = LocaleManager.instance.GetItem("present-window-description-give-gift");
	}

	public void SetLabelForGiveLife()
	{
		userMassegGiveButtonLabel.SetActive(true);
		descriptionLabel.text = LocaleManager.instance.GetItem("present-window-description-give-life");
	}

	/// <summary>
	/// Turns the ask label on and hides the give label set earlier by the icon setter.
	/// </summary>
	public void SetLabelForAskGift()
	{
		userMassegGiveButtonLabel.SetActive(false);
		userMassegAskButtonLabel.SetActive(true);
		descriptionLabel.text = LocaleManager.instance.GetItem("present-window-description-ask-gift");
	}

	public void SetLabelForAskLife()
	{
		userMassegGiveButtonLabel.SetActive(false);
		userMassegAskButtonLabel.SetActive(true);
		descriptionLabel.text = LocaleManager.instance.GetItem("present-window-description-ask-life");
	}

	public void SetLeftedGiftTime(string time)
	{
		// Receives the already formatted countdown string from the controller every frame.
		timeLabel.text = time;
	}

	public void SetFriendNameLabel(string firstName, string lastName)
	{
		// An empty last name still leaves a trailing space, e.g. "Ann" and "" give "Ann ".
		nameLabel.text = firstName + " " + lastName;
	}
}
