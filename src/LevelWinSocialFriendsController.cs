/*
 * Decides which social result to show in the fading part after a win, and posts the matching
 * Facebook story when the player shares. The base Start loads the friends top, and Show fills the
 * top panel. ShowResult then tests first place from that data; failing that, it asks the server
 * for a friend outrun by score, then falls back to a friend outrun by level. The three flags and
 * outrunFriendId set along that path decide what ShareWithFriends posts, so its result depends on
 * which checks have finished when it is called.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Facebook;

public class LevelWinSocialFriendsController : SocialFriendsBaseController {

	[SerializeField]
	private LevelWinFadingPartController fadingController;

    [SerializeField]
    private Transform bestPanel;

    [SerializeField]
    private Transform scoreOutrunPanel;

    [SerializeField]
    private Transform levelOutrunPanel;

    private bool isFirstPlace;
    private bool isOutranFriendByScore;
    private bool isOutranFriendByLevel;
    private LevelData levelData;

    private string wallPicture;
    private string outrunFriendId = string.Empty;

    public override void Start()
    {
        // levelData must be set before base.Start, because base.Start requests the top through
        // GetLevelNumber.
        levelData = ((LevelWinWindowController)windowController).LevelData;
        base.Start();
    }

    protected override int GetLevelNumber()
    {
        // The top is keyed by levelLib.id, not by the displayed dotID.
        return levelData.levelLib.id;
    }

	protected override void Show()
    {
		// The top panel is filled first, from the same response that ShowResult reads next.
		ShowTopPanel();
		ShowResult();
	}

	private void ShowResult()
	{
		// topsResponse is parsed the same way as in GetPlaces; when there is no top data, no
		// fading-part result is shown at all.
		if (topsResponse == null || topsResponse == string.Empty)
			return;

		JArray data = null;

		JToken jsonResponse = JToken.Parse(topsResponse)["response"];
		if(jsonResponse != null && jsonResponse["error"] == null)
		{	
			data = (JArray)jsonResponse["data"];
		}
		
		if(data == null || data.Count == 0)
			return;
		
		// A non-null token from CheckIfBestOnLevel for this run's score counts as first place; the
		// token's content is not used further.
		JToken playerScore = FriendsManager.CheckIfBestOnLevel(levelData.score, data);
		isFirstPlace = playerScore != null;
        
        if(isFirstPlace)
        {
			fadingController.ShowFirstPlace();
			// The best panel shows the Gold, Silver and Bronze slots that GetPlaces filled and
			// hides the rest.
			Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> results = GetPlaces();
			if(results != null)
			{
				if(results.ContainsKey(SocialFriendsTopPlayerData.Places.Gold))
					LoadDataToFadingPart(bestPanel, "Gold", results[SocialFriendsTopPlayerData.Places.Gold]);
				else
					bestPanel.FindChild("Gold").gameObject.SetActive(false);

				if(results.ContainsKey(SocialFriendsTopPlayerData.Places.Silver))
					LoadDataToFadingPart(bestPanel, "Silver", results[SocialFriendsTopPlayerData.Places.Silver]);
				else
					bestPanel.FindChild("Silver").gameObject.SetActive(false);

				if(results.ContainsKey(SocialFriendsTopPlayerData.Places.Bronze))
					LoadDataToFadingPart(bestPanel, "Bronze", results[SocialFriendsTopPlayerData.Places.Bronze]);
				else
					bestPanel.FindChild("Bronze").gameObject.SetActive(false);
			}
        }
        else
        {
            // When not first, the outrun by score is requested from the server and handled in
            // OnScoreOutrunGet.
            TALTETRA.RequestFriends.GetOutrun(levelData.levelLib.id, levelData.score, OnScoreOutrunGet);
        }
    }

	/// <summary>
	/// Builds the player's entry from this run's score rather than the saved best, with the
	/// "label-you" text.
	/// </summary>
	private SocialFriendsTopPlayerData GetDataForYourself()
	{
		return new SocialFriendsTopPlayerData(UserData.instance.firstName, levelData.score, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, string.Empty, false);
	}


	private SocialFriendsTopPlayerData GetDataForFriend(JToken data)
	{
		int points = 0;
		// A score that is missing or not an integer reads as 0.
		int.TryParse((string)data["score"], out points);
		string id = (string)data["id"]; 
		// The friend's id is kept in outrunFriendId, which ShareWithFriends and PostOvertake later
		// use to address the feed and name the friend.
		outrunFriendId = id;
        BaseFriendData friend = FriendsManager.GetBySocialID(id.ToString());

		return new SocialFriendsTopPlayerData(friend.firstName, points, LocaleManager.instance.GetItem("label-your-friend"), friend.avatarUrl, string.Empty, false);
	}

    /// <summary>
    /// No score is taken from bestFriendData, so this entry always carries 0.
    /// </summary>
    private SocialFriendsTopPlayerData GetDataForFriend(BaseFriendData bestFriendData)
    {
        int score = 0;
        return new SocialFriendsTopPlayerData(bestFriendData.firstName, score, LocaleManager.instance.GetItem("label-your-friend"), bestFriendData.avatarUrl, string.Empty, false); 
	}
		
	private void LoadDataToFadingPart(Transform panelTransform, string place, SocialFriendsTopPlayerData playerData)
	{
		// The Name child is optional, but the place child, Score and Avatar/Photo must exist under
		// the panel.
		Transform data = panelTransform.FindChild(place);
		Transform name = data.FindChild("Name");
		if(name != null)
		{
			UILabel nameLabel = name.GetComponent<UILabel>();
			nameLabel.text = playerData.name;
	
			LabelTranslator lt = nameLabel.gameObject.GetComponent<LabelTranslator>();
			if(lt != null)
			{
				lt.FontChange();
			}

			nameLabel.CheckTextHasNotSupportedSymbols(playerData.youOrFriendText);
		}
		
		UILabel score = data.FindChild("Score").GetComponent<UILabel>();
		score.text = playerData.score.ToString();
		
		DownloadTexTop avatar = data.FindChild("Avatar").FindChild("Photo").GetComponent<DownloadTexTop>();
        // The avatar object is activated only after its url is set.
        avatar.url = playerData.avatarURL;
        avatar.gameObject.SetActive(true);
	}

    private void OnScoreOutrunGet(TALTETRA.Request.ResponseStatus status, string response)
    {
        // The flag starts false, so any failure leaves it cleared. The level check runs only when
        // the reply is JSON_OK, has no error and its data is an empty array.
        isOutranFriendByScore = false;

        if (status == TALTETRA.Request.ResponseStatus.JSON_OK)
        {
            JToken jsonResponse = JToken.Parse(response)["response"];
            if (jsonResponse["error"] == null)
            {
                isOutranFriendByScore = true;
                JToken data = jsonResponse["data"];

                // An empty data array is recognised by its text form.
                if (data.ToString() == "[]")
                { 
                    isOutranFriendByScore =  false;     
                }
                    
                if(isOutranFriendByScore)
                {
                    fadingController.ShowFriendsScoreOutrun();
                    LoadDataToFadingPart(scoreOutrunPanel, "Winner", GetDataForYourself());
        			LoadDataToFadingPart(scoreOutrunPanel, "Looser", GetDataForFriend(data));
                }
                else
                {
                    checkOutranByLevel();
                }
            }   
        }
    }

    void checkOutranByLevel()
    {
        isOutranFriendByLevel = false;
        // The outrun-by-level friend is looked up locally; when there is none, nothing is shown
        // and the flag stays false.
        FriendData bestFriend = FriendsManager.GetOutrunnedByLevelFriend();
        if (bestFriend != null)
        {
            // This is set before the panels load so that a later share addresses this friend.
            outrunFriendId = bestFriend.soicalID;
            fadingController.ShowFriendsLevelOutrun();

            LoadDataToFadingPart(levelOutrunPanel, "Winner", GetDataForYourself());
            LoadDataToFadingPart(levelOutrunPanel, "Looser", GetDataForFriend(bestFriend));
            isOutranFriendByLevel = true;
        }
    }
    
    /// <summary>
    /// Posts an Open Graph action to the given graph path. The object JSON goes under the parameter
    /// named nameObj, fb:explicitly_shared is "false" only for "friend", and privacy is EVERYONE.
    /// No callback is passed, so the result is not observed here.
    /// </summary>
    void WallPost(string nameObj, string query, string data)
    {
        Debug.Log("DATA: " + data);
        Dictionary<string, string> api = new Dictionary<string, string>();
        string explicitlyShared = nameObj == "friend" ? "false" : "true";
        api["fb:explicitly_shared"] = explicitlyShared;
        api[nameObj] = data;
        api["privacy"] = (new JObject(new JProperty("value", "EVERYONE"))).ToString();
        Debug.Log(nameObj + " " + query);
        FB.API(query, HttpMethod.POST, null, api);
    }

	/// <summary>
	/// Picks one post in a fixed priority: first place, outrun by score, outrun by level, three or
	/// more stars for this score, and otherwise plain completion. The first three flags come from
	/// ShowResult and OnScoreOutrunGet, so a share made before the outrun reply arrives falls
	/// through to the star or completion post.
	/// </summary>
	public void ShareWithFriends()
    {
        // This is the localized level title with {level} set to dotID; the first-place, star and
        // completion texts use it.
        string tempLevelNum = LocaleManager.instance.GetItem("start-level-title");
        tempLevelNum = tempLevelNum.Replace("{level}", levelData.levelLib.dotID.ToString());
        if (this.isFirstPlace)
        {
            ViralityLibItem item = ViralityLibrary.instance.GetByType(5);
            string mes = item.wallMessage;
            mes = System.Text.RegularExpressions.Regex.Replace(mes, "{level.title}", tempLevelNum);
            JObject jsonObject = CreateJObject(LocaleManager.instance.GetItem(item.wallTitle), item.wallPicture, mes, "https://apps.facebook.com/indycat");
            WallPost("first_place", "me/indycat:won", jsonObject.ToString());
        }
        else if (this.isOutranFriendByScore)
        {
            ViralityLibItem item = ViralityLibrary.instance.GetByType(2);
            string mes = item.wallMessage;
            mes = System.Text.RegularExpressions.Regex.Replace(mes, "{level.title}", levelData.levelLib.dotID.ToString());

			string tile = LocaleManager.instance.GetItem(item.wallTitle);

			this.wallPicture = item.wallPicture;
            // The score outrun goes to the friend's feed through FB.Feed. On success,
            // OnScoreOvertake adds an overtake story using the wallPicture stored just above.
            FB.Feed(this.outrunFriendId, "https://apps.facebook.com/indycat", tile, string.Empty, mes, this.wallPicture, string.Empty, string.Empty, string.Empty, string.Empty, null, OnScoreOvertake);
        }
        else if (this.isOutranFriendByLevel)
        {
            ViralityLibItem item = ViralityLibrary.instance.GetByType(11);
            string mes = item.wallMessage;
			string tile = LocaleManager.instance.GetItem(item.wallTitle);

			this.wallPicture = item.wallPicture;
            // This works like the score case, with OnLevelOvertake as the callback.
            FB.Feed(this.outrunFriendId, "https://apps.facebook.com/indycat", tile, string.Empty, mes, item.wallPicture, string.Empty, string.Empty, string.Empty, string.Empty, null, OnLevelOvertake);
        }
        else if (levelData.levelLib.GetCompleteStarsCount(levelData.score) >= 3)
        {
            ViralityLibItem item = ViralityLibrary.instance.GetByType(29);
            string mes = item.wallMessage;
            mes = System.Text.RegularExpressions.Regex.Replace(mes, "{level.num}", tempLevelNum);
            mes = System.Text.RegularExpressions.Regex.Replace(mes, "{score}", levelData.score.ToString());
            string title = LocaleManager.instance.GetItem(item.wallTitle).Replace("{level.title}", tempLevelNum);
            JObject jsonObject = this.CreateJObject(title, item.wallPicture, mes, "https://apps.facebook.com/indycat");
            WallPost("three_stars", "me/indycat:score", jsonObject.ToString());

        }
        else
        {
            ViralityLibItem item = ViralityLibrary.instance.GetByType(13);
            string mes = item.wallMessage;
            mes = System.Text.RegularExpressions.Regex.Replace(mes, "{level.title}", tempLevelNum);
            mes = System.Text.RegularExpressions.Regex.Replace(mes, "{level.score}", levelData.score.ToString());
            JObject jsonObject = this.CreateJObject(LocaleManager.instance.GetItem(item.wallTitle), item.wallPicture, mes, "https://apps.facebook.com/indycat");
            WallPost("level", "me/indycat:complete", jsonObject.ToString());
        }
    }

    private void OnLevelOvertake(FBResult fbRes)
    {
        // A reply whose text is exactly the cancelled JSON counts as a cancelled dialog, so no
        // story is posted.
        if (fbRes.Error == null && fbRes.Text != "{\"cancelled\":true}")
        {
            this.PostOvertake("virality-level-overtake");
        }
        else
        {
            Debug.Log(fbRes.Error != null ? fbRes.Error.ToString() : fbRes.Text);
        }
    }

    private void OnScoreOvertake(FBResult fbRes)
    {
        if (fbRes.Error == null && fbRes.Text != "{\"cancelled\":true}")
        {
            this.PostOvertake("virality-score-overtake");
        }
        else
        {
            Debug.Log(fbRes.Error != null ? fbRes.Error.ToString() : fbRes.Text);
        }
    }

    private void PostOvertake(string titleLocale)
    {
        Debug.Log("Posting overtake!");
        // Needs outrunFriendId and wallPicture from ShareWithFriends. The title gets the friend's
        // first and last name for {name} and dotID for {level}.
        BaseFriendData friend = FriendsManager.GetBySocialID(this.outrunFriendId);
        string name = friend.firstName + " " + friend.lastName;
        string title = (LocaleManager.instance.GetItem(titleLocale).Replace("{name}", name));
        title = title.Replace("{level}", this.levelData.levelLib.dotID.ToString());
        JObject jsonObject = this.CreateJObject(title, this.wallPicture, string.Empty, "https://apps.facebook.com/indycat");
        WallPost("friend", "me/indycat:overtake", jsonObject.ToString());
    }
		
	/// <summary>
	/// Builds the Open Graph object that WallPost sends: app id, title, image, description and url.
	/// </summary>
	private JObject CreateJObject(string title, string image, string desc, string url)
	{
        JObject jsonObject = new JObject();
        jsonObject.Add("fb:app_id", "YOUR_FACEBOOK_APP_ID");
		jsonObject.Add("og:title", title);
		jsonObject.Add("og:image", image);
		jsonObject.Add("og:description", desc);
		jsonObject.Add("og:url", url);
        return jsonObject;
	}
	
	/// <summary>
	/// Both completion handlers hide the loading indicator and invoke OnSharingDone by name 2
	/// seconds later.
	/// </summary>
	public void OnNotificationDone(string response)
	{
        WindowsManager.instance.HideLoading(true);
        Invoke("OnSharingDone", 2.0f);
    }

    public void onWallPostDone(string response)
    {
        WindowsManager.instance.HideLoading(true);
        Invoke("OnSharingDone", 2.0f);
    }
} 
