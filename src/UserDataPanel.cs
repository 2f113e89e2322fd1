/*
 * Fills the player panel with the user's avatar and first name. At the end of the first frame it
 * widens the background to fit the name label.
 */
using System.Collections;
using UnityEngine;

public class UserDataPanel : MonoBehaviour
{
	[SerializeField]
	private UILabel label;
    [SerializeField]
    private UISprite icon;
    [SerializeField]
    private UISprite background;
    [SerializeField]
    private DownloadTexture ava;

	void Awake()
	{
		SetAvatar();
		SetName();

		StartCoroutine(ResizeBackground());
	}
	
	private void SetAvatar()
	{
        // The avatar object is switched off and on again around the url change, so its enable
        // logic runs with the new url.
        ava.gameObject.SetActive(false);
		ava.url = UserData.instance.avatar;
        ava.gameObject.SetActive(true);


	}
	
	private void SetIcon()
	{
		icon.spriteName = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform) + "_icon";
	}
	
	void SetName()
	{
		label.text = UserData.instance.firstName;

		LabelTranslator labelTranslator = label.gameObject.GetComponent<LabelTranslator>();
		if (labelTranslator != null){
			labelTranslator.FontChange();
		}
		// This check runs after the font change, on the final label text.
		label.CheckYourNameHasNotSupportedSymbols();
	}

	IEnumerator ResizeBackground()
	{
		// The wait lets the label take its final width from the new text. Example: a label at x 60
		// that is 100 wide gives a width of 185.
		yield return new WaitForEndOfFrame();
		background.width = (int)label.transform.localPosition.x + label.width + 25; // 25 - right padding
	}
}
