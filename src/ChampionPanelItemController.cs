/*
 * Fills one row of the top-players panel with a name, avatar, score, cup and border, and lets the
 * player send that person a life with a button. ChampionsPanelController.LoadItem calls SetUserID
 * before SetName, so SetName can tell the player's own row from a friend's.
 */
using UnityEngine;

public class ChampionPanelItemController : MonoBehaviour
{
    [SerializeField] private UILabel userName;
    [SerializeField] private DownloadTexTop userPhoto;
    [SerializeField] private UILabel points;
    [SerializeField] private UISprite cup;
    [SerializeField] private UISprite border;
    [SerializeField] private UIWidget userTexture;
    [SerializeField] private GameObject sendBtn;

	/// <summary>
	/// Holds "self" on the player's own row. That value blocks sending and picks the own-name
	/// symbol check in SetName.
	/// </summary>
	[SerializeField] private string user_id = string.Empty;

	void Start()
	{
		UIEventListener.Get(sendBtn).onPress += OnSendLife;
	}

	private void OnSendLife(GameObject btn, bool isPressed)
	{
		// Acts only on press-down, and only while the user's request count has not passed the
		// limit. It then gives a life, logs the transaction under the virality item of type 14,
		// and opens a Facebook app request addressed to this one user.
		if (isPressed && UserData.instance.sendRequestCount <= Controls.instance.sendRequestLimit)
		{
			if (user_id == "self") return;

			TALTETRA.RequestVirality.GiveLife(user_id, null);
			ViralityLibItem vir = ViralityLibrary.instance.GetByType(14);
			LogTable.AddTransactionPlatformAction(vir.id, true, UserData.instance.socialID, user_id, "send");
			FB.AppRequest(vir.wallMessage, Facebook.OGActionType.Send, "YOUR_FACEBOOK_APP_ID", new string[]{user_id}, string.Empty, string.Empty, null);
		}
	}


	public void SetUserID(string userID)
	{
		user_id = userID;
	}

	public void SetName(string userName)
	{
		this.userName.text = userName;
		LabelTranslator trans = this.userName.gameObject.GetComponent<LabelTranslator>();
		if (trans != null)
		{
			trans.FontChange();
		}

		if (user_id == "self")
		{
			this.userName.CheckYourNameHasNotSupportedSymbols();
		}
		else
		{
			this.userName.CheckFriendsNameHasNotSupportedSymbols();
		}
	}

	public void SetAvatar(string avatarUrl)
	{
		userPhoto.url = avatarUrl;
		userPhoto.gameObject.SetActive(true);
	}

	public void SetPoints(int userPoints)
	{
		points.text = userPoints.ToString();
	}

	public void SetCup(string spriteName)
	{
		cup.spriteName = spriteName;
	}

	public void SetBorder(string spriteName)
	{
		border.spriteName = spriteName;
	}
}
