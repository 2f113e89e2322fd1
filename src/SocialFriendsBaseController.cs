/*
 * Shared base for friend-leaderboard panels. On Start it either shows the authorization panel or
 * requests the friends top for GetLevelNumber. On a JSON_OK reply it stores the raw text in
 * topsResponse and calls the subclass's Show. GetPlaces turns that text into ranked places that
 * mix the player with known friends, and ShowTopPanel hands them to the window.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public abstract class SocialFriendsBaseController : MonoBehaviour {

	[SerializeField]
	protected SocialFriendsWindowController windowController;
	
	protected string topsResponse = string.Empty;

	#region Virtual and Abstract methods

    public virtual void Start()
    {
        // Only an unsynchronized player with internet gets the auth panel; when offline, the top
        // is still requested.
        if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) != "true" 
            && InternetHelper.Available())
        {
			windowController.SetAuthPanel();
            return;
        }
		LoadTopPlayers();
	}
		
	protected abstract void Show();
	
	protected abstract int GetLevelNumber();

	#endregion

	#region Load top players

	private void LoadTopPlayers()
	{
		TALTETRA.RequestFriends.GetTop(GetLevelNumber().ToString(), OnTopGet);
	}

	private void OnTopGet(TALTETRA.Request.ResponseStatus status, string response)
	{
		// Other statuses are ignored, so Show never runs and topsResponse stays empty.
		if (status == TALTETRA.Request.ResponseStatus.JSON_OK)
        {
			topsResponse = response;
			Show();
		}
	}

	#endregion

	#region top panel show

	protected void ShowTopPanel()
	{
		Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> results = GetPlaces();
		if(results == null)
		{
			return;
		}
		
		windowController.SetTopPanel();
		windowController.LoadAllItemsToTopPanel(results);
	}

	/// <summary>
	/// Example, not merged: a best score of 500 and entries 800, 400 and 300 from known friends
	/// give Gold to the 800 friend, Silver to the player and Bronze to the 400 friend. The 300
	/// entry then finds no place left.
	/// </summary>
	protected Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> GetPlaces() {
		
		if (topsResponse == null || topsResponse == string.Empty)
        {
			return null;        
		}
		
		JArray data = null;
		
		JToken jsonResponse = JToken.Parse(topsResponse)["response"];
		if(jsonResponse != null && jsonResponse["error"] == null)
		{	
			data = (JArray)jsonResponse["data"];
		}
		
		if(data == null || data.Count == 0)
		{
			return null;        
		}
		
		bool isMerged = false;
        // With at least MAX_ITEMS_COUNT entries, a player who beats no entry is not appended after
        // the loop.
        if(data.Count >= ChampionsPanelController.MAX_ITEMS_COUNT)
        {
            isMerged = true;
        }
		
		int playerScore = 0;
		// The player's saved best score for the level is compared, not this run's score.
		CompletedLevelStatisticsStruct statistics = UserData.instance.levelStatistics.GetStatistics(GetLevelNumber());
		playerScore = statistics != null ? statistics.bestScore : 0;		
		
		SocialFriendsTopPlayerData.Places place = SocialFriendsTopPlayerData.Places.Gold;
		bool hasSetYourself = false;
		
		Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> results = new Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData>();
		
		foreach(var item in data)
		{						
			JObject entry = (JObject)item;
			string id = (string)entry.GetValue("id");
			int points = 0;
			int.TryParse((string)entry.GetValue("point"), out points);
			
			// Taken together, these two checks insert the player before the first entry they tie
			// or beat, whether merged or not.
			if(playerScore >= points && !hasSetYourself && !isMerged)
			{	
				results.Add(place, new SocialFriendsTopPlayerData(UserData.instance.firstName, playerScore, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, "self", true));
				hasSetYourself = true;
				place++;
			}

			if(playerScore >= points && isMerged && !hasSetYourself)
			{
				results.Add(place, new SocialFriendsTopPlayerData(UserData.instance.firstName, playerScore, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, "self", true));
				hasSetYourself = true;
				place++;
			}
			
			// Friends unknown to FriendsManager are skipped without using a place.
			if(place <= SocialFriendsTopPlayerData.Places.Bronze)
			{
              BaseFriendData friend = FriendsManager.GetBySocialID(id);
              if (friend != null)
              {
                  FriendData f = friend as FriendData;
                  results.Add(place, new SocialFriendsTopPlayerData(f.firstName, points, LocaleManager.instance.GetItem("label-your-friend"), f.avatarUrl, id, f.mobile));
                  place++;
              }   
			}
		}
		
		// A positive score that beat no entry is appended after the friends.
		if(!hasSetYourself && !isMerged && playerScore > 0)
		{
			results.Add(place, new SocialFriendsTopPlayerData(UserData.instance.firstName, playerScore, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, "self", true));
			place++;
		}

		// If place is still Gold, nothing was added.
		if(place == 0)
		{
			return null;
		}
		
		return results;
	
	}

	#endregion
}
