/*
 * Builds and sends server queries for friends, account sync, offer logging and virality actions
 * such as gifts, lives and filters, and parses values out of sync-response URLs. Each sending
 * method first sets the server type on the shared Main.instance.server, because the address is
 * read from that type when the request goes out. It then builds an argument dictionary, passes it
 * through Request.GetFullQuery and Tools.DictionaryToQueryString, and sends it. Overloads
 * returning a string block on the synchronous send, while overloads taking a callback use the
 * coroutine path. RequestSyncParser stands apart and works only with regular expressions over URL
 * strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TALTETRA;

namespace TALTETRA
{
public class RequestFriends : Request
{
	/// <summary>
	/// Sent as the "method" argument of every friends query; the "action" argument selects the
	/// operation.
	/// </summary>
	protected static string method = "mobile_contacts";
			
	/// <summary>
	/// Blocking friends lookup on the social server, sending friendIDs as "pids" and the user's
	/// social id as "uid".
	/// </summary>
	public static string Get(string friendIDs)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetGetQuery(GetSocialID(), friendIDs);
		string response = Main.instance.server.SendRequest(request);
		return response;
	}
	
	public static void Get(Action<Request.ResponseStatus, string> callback, string friendIDs)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetGetQuery(GetSocialID(), friendIDs);
		Main.instance.server.SendRequest(request, callback);
	}
	
	/// <summary>
	/// The top and outrun queries send the pids held by FriendsManager, not a caller argument.
	/// </summary>
	public static string GetTop(string level)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetTopQuery(GetSocialID(), level);
		string response = Main.instance.server.SendRequest(request);
		return response;
	}
	
	public static void GetTop(string level, Action<Request.ResponseStatus, string> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetTopQuery(GetSocialID(), level);
		Main.instance.server.SendRequest(request, callback);
	}
	
	public static string GetOutrun(int level, int score)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetOutrunQuery(GetSocialID(), level, score);
		string response = Main.instance.server.SendRequest(request);
		return response;
	}
	
	public static void GetOutrun(int level, int score, Action<Request.ResponseStatus, string> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetOutrunQuery(GetSocialID(), level, score);
		Main.instance.server.SendRequest(request, callback);
	}
	
	protected static string GetGetQuery(string uid, string pids)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
				{"method", method},
				{"action", "get"},
				{"uid", uid},
				{"pids", pids},
			};
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}
	
	protected static string GetGetQuery(string uid)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
				{"method", method},
				{"action", "get"},
				{"uid", uid}
			};
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}
	
	protected static string GetTopQuery(string uid, string level)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
				{"method", method},
				{"action", "top"},
				{"uid", uid},
				{"level", level},
				{"pids", FriendsManager.pids}
			};
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}
	
	/// <summary>
	/// The level is sent as "id" and the score as "points", both as decimal text.
	/// </summary>
	protected static string GetOutrunQuery(string uid, int level, int score)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
				{"method", method},
				{"action", "previous_score"},
				{"uid", uid},
				{"id", level.ToString()},
				{"points", score.ToString()},
				{"pids", FriendsManager.pids}
			};
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}
	
	protected static string GetSocialID()
	{
		return UserData.instance.socialID;
	}
}





public class RequestSync : Request
{
	protected static string method = "sync";
	
	/// <summary>
	/// Sync on the mobile server; noResponse is sent as "1" or "0".
	/// </summary>
	public static void Default(string platformId, string socialId, Action<Request.ResponseStatus, string> callback, bool noResponse = false)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_MOBILE);
		string request = GetDefaultQuery(platformId, socialId, noResponse);
		Main.instance.server.SendRequest(request, callback);
	}
	
	public static string LevelComplete(string socialId, int level)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_MOBILE);
		string request = GetLevelCompleteQuery(socialId, level);
		string response = Main.instance.server.SendRequest(request);
		return response;
	}
	
	public static void LevelComplete(string socialId, int level, Action<Request.ResponseStatus, string> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_MOBILE);
		string request = GetLevelCompleteQuery(socialId, level);
		Main.instance.server.SendRequest(request, callback);
	}
	
	
	/// <summary>
	/// Builds the sync query from device info, user profile fields, friends and push registration.
	/// It also chooses which stored account the currency and level statistics are taken from.
	/// </summary>
	protected static string GetDefaultQuery(string platformId, string socialId, bool noResponse)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
				{"method", method},
				{"action", "default"},
				{"no_response", noResponse ? "1" : "0"},
				{"language", Main.GetApplicationSystemLanguage()},
				{"device_os", SystemInfo.operatingSystem},
				{"app_version", DeviceInfo.bundleVersion},
				{"device_name", SystemInfo.deviceModel.ToString()},
				{"device_type", SystemInfo.deviceType.ToString()},
				{"prompt_referal_level", UserData.instance.bulbulyatorActive ? "0" : "1"}
			};
		
		string localaccount, localid;
		// The setting is read as "platform_social". A null, empty or underscore-free value falls
		// back to "local" and "0". Example: "and_123" gives "and" and "123"; only the first two
		// split parts are used, so "a_b_c" gives "a" and "b".
		string localacc = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.synchronizedAccount);
		if (localacc == null || localacc.Length == 0 || !(localacc.Contains("_")))
		{
			localaccount = "local";
			localid = "0";
		}
		else
		{
			string[] localaccPart = localacc.Split('_');
			localaccount = localaccPart[0];
			localid = localaccPart[1];
		}
		// A stored non-local account that differs from the current ids is replaced by the current
		// ids for the lookups below, without being saved. A local account saves the current ids as
		// platformId_socialId, while the lookups below still use "local" and "0".
		if (localaccount != "local")
		{
			if (localaccount != platformId || localid != socialId)
			{
				localaccount = platformId;
				localid = socialId;
			}
		}
		else 
		{
			SettingsManager.SetSettingValue(SettingsManager.SETTINGS.synchronizedAccount, platformId + "_" + socialId);
		}
		args.Add("currency", UserData.GetMoneyToAuthorizeFromJson(localaccount, localid).ToString());
		args.Add("level_statistics", UserData.GetLevelStatisticToAuthorizeFromJson(localaccount, localid));
		// A "local" platform id is sent as "and".
		if (platformId == "local")
		{
			platformId = "and";
		}
		args.Add("platform", platformId);
		// social_id is left out when socialId is null.
		if (socialId != null)
			args.Add("social_id", socialId);
		args.Add("first_name", UserData.instance.firstName);
		args.Add("last_name", UserData.instance.lastName);
		
		// avatar_info is a JSON array holding one object with the avatar link, size "50" and
		// square "1".
		if (UserData.instance.avatar != null)
		{
            JArray avatarsList = new JArray();
            JObject avatar = new JObject();
            avatar.Add("link", UserData.instance.avatar);
            avatar.Add("size", "50");
            avatar.Add("square", "1");
            avatarsList.Add(avatar);

            args.Add("avatar_info", avatarsList.ToString());
		}
    	args.Add("birthdate", UserData.instance.bdate);
		args.Add("sex", UserData.instance.sex);
		
		// Comma-joined friend ids; an empty list gives an empty string.
		string app_friends = string.Join(",", FriendsManager.appFriendsForSync.ToArray());
		args.Add("app_friends", app_friends);

		// Empty when GCM.IsRegistered is false.
		args.Add("gcm_id", GCM.IsRegistered() ? GCM.GetRegistrationId() : string.Empty );
		
		
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}
	
	/// <summary>
	/// Level-complete query on the same "sync" method, sending the social id and the level as text.
	/// </summary>
	protected static string GetLevelCompleteQuery(string socialId, int level)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
				{"method", method},
				{"action", "level_complete"},
				{"social_id", socialId},
				{"level", level.ToString()},
			};
		
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}
}
}


public class RequestSyncParser
{
	/// <summary>
	/// Reads data.library_url from a sync response and returns its text.
	/// </summary>
	public static string GetLibraryUrl(JToken syncResponseToken)
	{
		JToken library_url = syncResponseToken["data"]["library_url"];
		string libraryUrl = library_url.ToString();
		return libraryUrl;
	}
	
	/// <summary>
	/// Matches the digits after "/lib_" up to the next underscore; "/lib_12_en_x" gives "12". With
	/// no match, Match.ToString returns an empty string, and this holds for every parser here.
	/// </summary>
	public static string GetLibraryId(string libraryUrl)
	{
		string pattern = "(?<=/lib_)[0-9]{0,}(?=_)";
		Regex r = new Regex(pattern);
		Match m = r.Match(libraryUrl);
		string id = m.ToString();
		return id;
	}
	
		
	/// <summary>
	/// Matches lowercase letters preceded by a digit, any one character and an underscore, and
	/// followed by an underscore. In "/lib_12_en_x", "en" is preceded by "12_", so the result is
	/// "en".
	/// </summary>
	public static string GetLibraryLanguage(string libraryUrl)
	{
		string pattern = "(?<=[0-9]._)[a-z]+(?=_)";
		Regex r = new Regex(pattern);
		Match m = r.Match(libraryUrl);
		string language = m.ToString();
		return language;
	}
	
	/// <summary>
	/// Matches digits preceded by a digit and an underscore and followed by an underscore. In
	/// "zone_100_3_x" the first such run is "3".
	/// </summary>
	public static string GetZoneId(string zoneUrl)
	{
		string pattern = "(?<=[0-9]_)[0-9]+(?=_)";
		Regex r = new Regex(pattern);
		Match m = r.Match(zoneUrl);
		string id = m.ToString();
		return id;
	}
	
	/// <summary>
	/// Matches digits right after "zone_" that are followed by an underscore and more digits;
	/// "zone_100_3_x" gives "100".
	/// </summary>
	public static string GetZoneTimestamp(string zoneUrl)
	{
		string pattern = "(?<=zone_)[0-9]+(?=_[0-9]+)";
		Regex r = new Regex(pattern);
		Match m = r.Match(zoneUrl);
		string timestamp = m.ToString();
		return timestamp;
	}
}




namespace TALTETRA
{

public class RequestTPLog : Request
{
		
	public static void PostLog( Action<Request.ResponseStatus, string> callback)
	{
		WWWForm post = new WWWForm();

		post.AddField("uid", UserData.instance.uid );
		post.AddField("amount", TrialpayManager.instance.TPbalance );
		post.AddField("transaction_id", TrialpayManager.instance.TPtransactionID );
		post.AddField("platform", "and" );

		string url = string.Empty;
		url = (Debug.isDebugBuild) ? "http://try-social-fb.gameserver.example" : "http://social-fb.gameserver.example";


		new WWW(ServerAddress.Of(url) + "/mobile_billing_offer.php", post );
	}
}





/// <summary>
/// Filter type values, exposed as static strings.
/// </summary>
public struct FilterType
{
	public static string INVITE = "invite";
	public static string RETANTION = "retantion";
}


public class RequestVirality : Request
{
	/// <summary>
	/// Sent as "method"; the ACTION_ constants below fill the "action" argument.
	/// </summary>
	protected static string method = "mobile_virality";

	private const string ACTION_GET = "get";
	private const string ACTION_ACCEPT = "accept";
	private const string ACTION_CANCEL = "cancel";
	private const string ACTION_ASK_LIFE = "ask_life";
	private const string ACTION_GIVE_LIFE = "give_life";
	private const string ACTION_SET_FILTER = "set_filter";
	private const string ACTION_GET_FILTER = "get_filter";

	/// <summary>
	/// Each of AskLife and GiveLife sends its own fixed virality_id with the user id and the given
	/// pids.
	/// </summary>
	public static string AskLife(string pids)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetAskLifeQuery(GetID(), pids);
		string response = Main.instance.server.SendRequest(request);
		return response;
	}

	public static void AskLife(string pids, Action<Request.ResponseStatus, string> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetAskLifeQuery(GetID(), pids);
		Main.instance.server.SendRequest(request, callback);
	}
	
	protected static string GetAskLifeQuery(string userID, string pids)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
			{"method", method},
			{"action", ACTION_ASK_LIFE},
			{"virality_id", "1"},
			{"uid", userID},
			{"pids", pids},
		};
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}

	public static string GiveLife(string pids)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetGiveLifeQuery(GetID(), pids);
		string response = Main.instance.server.SendRequest(request);
		return response;
	}
	
	public static void GiveLife(string pids, Action<Request.ResponseStatus, string> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetGiveLifeQuery(GetID(), pids);
		Main.instance.server.SendRequest(request, callback);
	}
	
	protected static string GetGiveLifeQuery(string userID, string pids)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
			{"method", method},
			{"action", ACTION_GIVE_LIFE},
			{"virality_id", "20"},
			{"uid", userID},
			{"pids", pids},
		};
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}
	
	
	public static string Get()
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetQuery(GetID());
		string response = Main.instance.server.SendRequest(request);
		return response;
	}
	
	public static void Get(Action<Request.ResponseStatus, string> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = GetQuery(GetID());
		Main.instance.server.SendRequest(request, callback);
	}

	
	protected static string GetQuery(string uid)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
				{"method", method},
				{"action", ACTION_GET},
				{"uid", uid},
			};
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}
	
	/// <summary>
	/// Returns the user's social id, which is sent as "uid" in every virality query.
	/// </summary>
	protected static string GetID()
	{
		return UserData.instance.socialID;
	}

	//--------------------------------
	//---------Post reqest------------
	//--------------------------------


	public static string Accept(string ids)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = PostQuery(GetID(), ACTION_ACCEPT, ids);
		string response = Main.instance.server.SendRequest(request);
		return response;
	}
	
	public static void Accept(string ids, Action<Request.ResponseStatus, string> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = PostQuery(GetID(), ACTION_ACCEPT, ids);
		Main.instance.server.SendRequest(request, callback);
	}

	public static string Cancel(string ids)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = PostQuery(GetID(), ACTION_CANCEL, ids);
		string response = Main.instance.server.SendRequest(request);
		return response;
	}
	
	public static void Cancel(string ids, Action<Request.ResponseStatus, string> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = PostQuery(GetID(), ACTION_CANCEL, ids);
		Main.instance.server.SendRequest(request, callback);
	}
	

	/// <summary>
	/// Accept and Cancel share this query and differ only in the action. The ids are passed through
	/// unchanged as "ids".
	/// </summary>
	protected static string PostQuery(string uid, string action, string ids)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
			{"method", method},
			{"action", action},
			{"uid", uid},
			{"ids", ids}
		};
		
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}

	public static void SetFilter(string type, string ids, Action<Request.ResponseStatus, string> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		string request = SetFilterQuery(GetID(), ACTION_SET_FILTER, type, ids);
		Main.instance.server.SendRequest(request, callback);
	}

	/// <summary>
	/// The ids go out under "pids", next to the filter type.
	/// </summary>
	protected static string SetFilterQuery(string uid, string action, string type, string ids)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
			{"method", method},
			{"action", action},
			{"uid", uid},
				{"type", type},
				{"pids", ids}
		};
		
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}

	/// <summary>
	/// The Facebook SDK must be initialised first. If PlatformFacebook.isInit is false, FB.Init
	/// runs and the query is sent from its callback after the flag is set; otherwise it is sent at
	/// once.
	/// </summary>
	public static void GetFilter(string type, int count, Action<Request.ResponseStatus, string> callback)
	{
		Action GetFriends = () =>
		{
			// The server type is set inside the lambda, so it is current at the moment of sending,
			// even when the send is delayed by FB.Init.
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			string ids = string.Empty;
			// Example: friends with social ids 11 and 22 give "11,22,", then "11,22" after the
			// trim. An empty list gives an empty string.
			foreach(BaseFriendData baseFriend in FriendsManager.friendsList)
			{
				ids += baseFriend.soicalID + ",";
			}
			
			ids = ids.TrimEnd(',');
			
			string request = GetFilterQuery(GetID(), ACTION_GET_FILTER, type, ids, count);
			Main.instance.server.SendRequest(request, callback);
		};
		
		if(!PlatformFacebook.isInit)
		{
			FB.Init(
				() =>
				{
					PlatformFacebook.isInit = true;
					GetFriends();
				});
		}
		else
		{
			GetFriends();
		}
	}
	
	/// <summary>
	/// The count is sent as decimal text, with the ids under "pids".
	/// </summary>
	protected static string GetFilterQuery(string uid, string action, string type, string ids, int count)
	{
		IDictionary<string, string> args =
			new Dictionary<string, string> {
				{"method", method},
				{"action", action},
				{"uid", uid},
				{"pids", ids},
				{"type", type},
				{"count", count.ToString()}
		};
		
		string query = Tools.DictionaryToQueryString(Request.GetFullQuery(args));
		return query;
	}
}
}
