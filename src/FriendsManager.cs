/*
 * Loads the player's friends into static lists and indexes, and keeps a per-user invite timestamp
 * map that is saved to a binary file. Get starts a chain: Facebook friend ids, then the game
 * server's contacts as FriendData, then Facebook invitable friends, whose entries not already
 * indexed become notAppFriends. The chain ends by invoking the one stored callback with
 * friendsList and then clearing it. Failures in the first two steps end the chain early with an
 * empty list. Because all state is static, a second Get replaces a pending callback.
 */
using UnityEngine;
using System.Collections.Generic;
using TALTETRA;
using Newtonsoft.Json.Linq;

using System.IO;

using PFExtensions;

public class FriendsManager
{
	public static List<string> appFriendsForSync = new List<string>();
	public static string pids = string.Empty;
	
	#region Options
	
	public const string inviteLimPath = "/VK_NOTIFICATION/invite.dat";

	#endregion
	
	#region Call functions for facebook
	
	static System.Action ia = null;
	static Facebook.FacebookDelegate ib = null;
	
	#endregion
	
    /// <summary>
    /// Null until the first Get. Get swaps in a new list before loading, so anyone holding the old
    /// list keeps the old entries.
    /// </summary>
    public static List<BaseFriendData> friendsList = null;
    
    private static List<BaseFriendData> mobileFriendsList = new List<BaseFriendData>();
    private static List<BaseFriendData> socialOnlyFriendsList = new List<BaseFriendData>();
	private static List<BaseFriendData> notAppFriendsList = new List<BaseFriendData>();
    
    /// <summary>
    /// Friends grouped by their FriendData level, and every indexed friend keyed by social id. Both
    /// are rebuilt from each server reply.
    /// </summary>
    private static Dictionary<int, List<FriendData>> friendsOnLevel = new Dictionary<int, List<FriendData>>();
    private static Dictionary<string, BaseFriendData> friendsBySocialID = new Dictionary<string, BaseFriendData>();
    
	/// <summary>
	/// Maps a user id to its invite timestamp; the expiry check adds the limit in seconds to that
	/// timestamp.
	/// </summary>
	private static Dictionary<string, int> friendsInviteLimit = new Dictionary<string, int>();
    /// <summary>
    /// Single callback slot shared by the whole load chain. Each exit point invokes it at most once
    /// and then nulls it.
    /// </summary>
    private static System.Action<List<BaseFriendData>> friendsGetCallback = null;
    /// <summary>
    /// True when any of the friend lists holds an entry; Get uses this to force a reload.
    /// </summary>
    public static bool AreFriendsLoaded
    {
        get
        {
            
            return mobileFriends.Count > 0 || socialOnlyFriends.Count > 0 || notAppFriends.Count > 0 || friendsList != null && friendsList.Count > 0;
        }
    }
	
	public static Dictionary<string, int> GetFriendsInviteLim() 
	{
		return friendsInviteLimit;
	}

	/// <summary>
	/// Dictionary.Add throws if the user id is already present.
	/// </summary>
	public static void AddToInviteList(string user_id, int timestamp)
	{
		friendsInviteLimit.Add(user_id, timestamp);
	}

	public static List<string> GetInviteFriends()
	{
		List<string> blockFriends = new List<string>(friendsInviteLimit.Keys);
		return blockFriends;
	}
	
	/// <summary>
	/// With daysLimit 1, the limit is 86400 seconds, so an entry stamped T is removed once the
	/// current timestamp exceeds T + 86400. Keys are collected first because removing from a
	/// Dictionary while enumerating it throws.
	/// </summary>
	public static void DeleteExpiredFriendLim(double daysLimit)
	{
		List<string> friendsToDelete = new List<string>();
		
		foreach(KeyValuePair<string, int> friend in friendsInviteLimit)
		{
			int startDate = friend.Value;
			int limitPoint = (int)System.TimeSpan.FromDays(daysLimit).TotalSeconds;
			int endDate = startDate + limitPoint;

			int currentDate = PFExtension.GetTimestamp();
			if(currentDate > endDate)
			{
				friendsToDelete.Add(friend.Key);
			}
		}
		
		foreach(string friend in friendsToDelete)
		{
			friendsInviteLimit.Remove(friend);
		}
	}
	
	/// <summary>
	/// Writes an Int32 count, then each key as a length-prefixed string and each value as an Int32,
	/// which is the layout ReadDicFromFile reads. An empty dictionary writes nothing and only logs.
	/// </summary>
	public static void WriteDicToFile(Dictionary<string, int> dictionary, string path)
	{
		if(dictionary.Count > 0)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream fs = File.OpenWrite(path))
			{
				using (BinaryWriter writer = new BinaryWriter(fs))
				{
					// Put count.
					writer.Write(dictionary.Count);
					// Write pairs.
					foreach (var pair in dictionary)
					{
						writer.Write(pair.Key);
						writer.Write(pair.Value);
					}
				}
			}
		}
		else
			Debug.Log("Friends limit dictionary is null");
	}
	
	/// <summary>
	/// Reads the layout WriteDicToFile produces and replaces the in-memory invite limits with the
	/// result. A missing file makes OpenRead throw.
	/// </summary>
	public static Dictionary<string, int> ReadDicFromFile (string path)
	{
		Dictionary<string,int> dictionary = new Dictionary<string,int>();
		// Our goal is reading the dictionary from a file.
		using (FileStream fs = File.OpenRead(path))
		{
			using (BinaryReader reader = new BinaryReader(fs))
			{
				// Get count.
				int count = reader.ReadInt32();
				// Read in all pairs.
				for (int i = 0; i < count; i++)
				{
					string key = reader.ReadString();
					int value = reader.ReadInt32();
					dictionary[key] = value;
		
				}
		    }
		}
		
		friendsInviteLimit = dictionary;

		return dictionary;
	}
	
    /// <summary>
    /// When update is false and friends are already loaded, the cached list is returned at once;
    /// otherwise every list reloads from scratch.
    /// </summary>
    public static void Get(bool update, System.Action<List<BaseFriendData>> callback)
    {
        friendsGetCallback = callback;	//save arguments for next call
        
		// With nothing loaded the cache has no value, so a reload is forced.
		if (!AreFriendsLoaded)
			update = true;
		
        if (!update && friendsList != null)
        {
            if( friendsGetCallback != null )
			{
                friendsGetCallback(friendsList);
				friendsGetCallback = null;
			}
            return;
        }
        
        // A fresh list, so the early exits below hand back an empty result rather than the
        // previous one.
        friendsList = new List<BaseFriendData>();
        if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "false" || !InternetHelper.Available())
        {
             if( friendsGetCallback != null )
			 {
                friendsGetCallback(friendsList);
				friendsGetCallback = null;
			 }
            return;
        }
        
		System.Action GetFBFriends =() => {
			if( !FB.IsLoggedIn )
			{
				FB.Login("publish_actions, email, public_profile, user_friends", delegate(FBResult res){ //realise when cancelLogin or successLogin
					FB.API( "/me/friends?fields=id", Facebook.HttpMethod.GET, FacebookGetFriendsCallback );
				});
			}
			else
				FB.API( "/me/friends?fields=id", Facebook.HttpMethod.GET, FacebookGetFriendsCallback );
		};
		
		if(PlatformFacebook.isInit)
		{
			GetFBFriends();
		}
		else
		{
        	FB.Init(()=>
			{
				PlatformFacebook.isInit = true;
				GetFBFriends();
			});
		}
    }
	
	private static void FacebookGetFriendsCallback(FBResult result){
		// A missing, failed or empty response ends the chain with the current, empty friendsList.
		if(result == null || result.Error != null || result.Text == string.Empty)
        {
             if(friendsGetCallback != null)
			 {
                friendsGetCallback(friendsList);
				friendsGetCallback = null;
			 }
            return;
		}
		
		JToken data = JToken.Parse( result.Text );
		
		pids = string.Empty;
		// Appends a comma after each id and trims the last one, so ids 11 and 22 give "11,22".
		foreach (JToken item in data["data"])
		{
			pids +=  item["id"] + ","; 
        }
		
		pids = pids.TrimEnd(new char[] { ',' });

		RequestFriends.Get(OnFriendsGet, pids);
	}

    /// <summary>
    /// A load with no callback that only fills the static lists. It runs only when sync is on, the
    /// network is available and nothing is loaded yet.
    /// </summary>
    public static void LoadFriends()
    {
        if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true" && InternetHelper.Available() && !AreFriendsLoaded)
            FriendsManager.Get(true, null);
    }
	
	private static void OnFriendsGet(TALTETRA.Request.ResponseStatus status, string result)
	{
		// An ERROR status, a missing response, an error field or a missing contacts list each end
		// the chain with the empty friendsList.
		if(status == TALTETRA.Request.ResponseStatus.ERROR)
		{
			Debug.Log(result);
			if(friendsGetCallback != null)
			{
				friendsGetCallback(friendsList);
				friendsGetCallback = null;
			}
			return;
		}
		
		var response = JToken.Parse(result)["response"];
		
		if(response == null || response["error"] != null)
		{
			if(friendsGetCallback != null)
			{
                friendsGetCallback(friendsList);
				friendsGetCallback = null;
			}
			return;
		}
		else
		{
			if(response["data"] == null || response["data"]["contacts"] == null)
			{
				if(friendsGetCallback != null)
	            {
	                friendsGetCallback(friendsList);
					friendsGetCallback = null;
				}
				return;
			}
			
			// The indexes are cleared before refilling, since friendsList is already empty from
			// Get. notAppFriendsList is rebuilt later by OnFriendsDone.
			friendsOnLevel.Clear();
            friendsBySocialID.Clear();
            mobileFriendsList.Clear();
            socialOnlyFriendsList.Clear();
            
            JArray jsonFriends = (JArray)response["data"]["contacts"];
            
            foreach (JToken jsonFriend in jsonFriends)
            {
                FriendData friend = new FriendData(jsonFriend);
                
                friendsList.Add(friend);
                
                if (friend.mobile)
                    mobileFriendsList.Add(friend);
                else
                    socialOnlyFriendsList.Add(friend);
                
                // Add throws if a social id repeats within one reply.
                if (friend.soicalID != null)
                    friendsBySocialID.Add(friend.soicalID, friend);
                
                // GetByLevel returns a new, unstored list for a level not seen before, so the
                // assignment below is what puts that list into the index.
                List<FriendData> levelFriends = GetByLevel(friend.level);
                levelFriends.Add(friend);
                friendsOnLevel[friend.level] = levelFriends;
            }
            
			FB.API( "/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50),gender,installed,devices", Facebook.HttpMethod.GET, FacebookGetAppFriendsCallback );
		}
	}
	
	private static void FacebookGetAppFriendsCallback(FBResult result){
		// A failed request leaves no friend to invite; the app friends are still handed back.
		if(result == null || result.Error != null || string.IsNullOrEmpty(result.Text))
		{
			OnFriendsDone(new List<SocialFriendData>());
			return;
		}
		JToken data = JToken.Parse( result.Text );

		List<SocialFriendData> allFriends = new List<SocialFriendData>();
		foreach (JToken item in data["data"])
		{
			SocialFriendData friendData = new SocialFriendData(item);
			allFriends.Add(friendData);
        }
		
		Debug.Log("APP FRIENDS COUNT: " + allFriends.Count);
		OnFriendsDone(allFriends);
	}
	
	/// <summary>
	/// Keeps only invitable friends whose social id is not yet indexed, adding each to
	/// notAppFriends and to the social id index so a later duplicate is skipped. It then lets
	/// UserData initialize its virality friends and invokes the callback with friendsList, which
	/// does not contain these invitable friends.
	/// </summary>
	private static void OnFriendsDone(List<SocialFriendData> allFriends)
	{
		notAppFriendsList.Clear();
		
		foreach(SocialFriendData item in allFriends)
		{
			BaseFriendData mobileFriend = GetBySocialID(item.soicalID);
			if(mobileFriend == null)
			{
				notAppFriendsList.Add(item);
				friendsBySocialID.Add(item.soicalID, item);
			}
		}

        UserData.instance.InitializeViralityFriends();
		
		if(friendsGetCallback != null)
		{
            friendsGetCallback(friendsList);
			friendsGetCallback = null;
		}
	}

    /// <summary>
    /// Returns the first friend whose stored level equals the current level's dotID minus one, or
    /// null if none matches. friendsList must already be loaded.
    /// </summary>
    public static FriendData GetOutrunnedByLevelFriend()
    {
        foreach (FriendData friend in friendsList)
        {
            int friendLevel = friend.level;
            int oppLevel = LevelLibrary.instance.GetItem(UserData.instance.levelStatistics.currentLevel).dotID - 1;   
            if (friendLevel == oppLevel)
                return friend;
        }
        return null;
    }
    
    public static List<FriendData> GetByLevel(int levelID)
    {
        List<FriendData> friends;
        if (friendsOnLevel.TryGetValue(levelID, out friends))
            return friends;
		return new List<FriendData>();
    }
    
    public static BaseFriendData GetBySocialID(string socialID)
    {
        BaseFriendData friend = null;
        if (friendsBySocialID.TryGetValue(socialID, out friend))
            return friend;
        else
            return null;
    }
    
    public static List<BaseFriendData> mobileFriends
    {
        get
        {
            return mobileFriendsList;
        }
    }
    
    public static List<BaseFriendData> socialOnlyFriends
    {
        get
        {
            return socialOnlyFriendsList;
        }
    }
	
	public static List<BaseFriendData> notAppFriends
    {
        get
        {
            return notAppFriendsList;
        }
    }

    /// <summary>
    /// Empties every list and index but keeps the invite limits. friendsList must not be null here.
    /// </summary>
    public static void Clear()
    {
        friendsList.Clear();
        mobileFriendsList.Clear();
        socialOnlyFriendsList.Clear();
		notAppFriendsList.Clear();
        
        friendsOnLevel.Clear();
        friendsBySocialID.Clear();
    }
	
	/// <summary>
	/// Returns the first entry of topFriends when no entry's point exceeds score, and null
	/// otherwise; a null or empty array also gives null. With score 50, points 40 and 30 return the
	/// first entry, while points 60 and 30 return null. A point that fails to parse counts as 0.
	/// </summary>
	public static JToken CheckIfBestOnLevel(int score, JArray topFriends)
	{
		if(topFriends == null)
			return null;
		
		int index = 0;
        foreach (JToken friend in topFriends)
        {
			index++;
			
			JObject res = (JObject)friend;
			int point = 0;
			int.TryParse((string)res.GetValue("point"), out point);
			
			if(point > score)
				return null;
		}
		
		return index == 0 ? null : topFriends[0];
	}

    public static bool CheckIsMobileFriend(string friendSocialId)
    {
        foreach(BaseFriendData friend in mobileFriends)
        {
            if(friend.soicalID == friendSocialId)
                return true;
        }
        return false;
    }
}
