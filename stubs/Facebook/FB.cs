// Stand-in for the Facebook Unity SDK: FB, FBResult and the Facebook namespace's delegate and
// enums, as the game calls them. A sign-in stand-in, not Facebook's code: it answers from a small
// JSON file named by the environment variable FACEBOOK_STANDIN (the player under "me", the
// friends under "friends"; see facebook.sample.json), read at FB.Init. With no variable or no
// file nobody is logged in. Callbacks are called at once, before the call returns.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Facebook;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod
	{
		GET,
		POST
	}

	public enum OGActionType
	{
		Send,
		AskFor
	}
}

/// <summary>
/// What a call answers: Text is the JSON reply, Error is null on success.
/// </summary>
public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	public const string SETTING = "FACEBOOK_STANDIN";

	// A closed dialog answers this text and no error, as callers expect.
	const string CANCELLED = "{\"cancelled\":true}";

	static JObject me;
	static JArray friends = new JArray();
	static int lastId;

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; } = string.Empty;
	public static string AccessToken { get; private set; } = string.Empty;

	/// <summary>
	/// Reads the file the setting names, then calls back. A missing or unreadable file leaves
	/// nobody to log in (and logs out whoever was).
	/// </summary>
	public static void Init(Action onInitComplete)
	{
		me = null;
		friends = new JArray();
		string path = Environment.GetEnvironmentVariable(SETTING);
		if (!string.IsNullOrEmpty(path) && File.Exists(path))
		{
			try
			{
				JObject file = JObject.Parse(File.ReadAllText(path));
				me = file["me"] as JObject;
				friends = file["friends"] as JArray ?? new JArray();
			}
			catch (JsonException e)
			{
				Debug.Log("Facebook stand-in: " + path + " is not valid JSON: " + e.Message);
			}
		}
		if (me == null)
			Logout();
		Debug.Log("Facebook stand-in: " + (me != null ? "player " + (string)me["id"] + " with " + friends.Count + " friends" : "no player file, nobody can log in"));
		if (onInitComplete != null)
			onInitComplete();
	}

	/// <summary>
	/// Logs the file's player in; with no player the login answers as cancelled.
	/// </summary>
	public static void Login(string scope, FacebookDelegate callback)
	{
		if (me == null)
		{
			Answer(callback, new FBResult("{\"is_logged_in\":false,\"cancelled\":true}"));
			return;
		}
		IsLoggedIn = true;
		UserId = (string)me["id"] ?? string.Empty;
		AccessToken = "STANDIN" + UserId + "T" + NewId();
		JObject reply = new JObject
		{
			{ "is_logged_in", true },
			{ "user_id", UserId },
			{ "access_token", AccessToken },
			{ "granted_scopes", scope ?? string.Empty }
		};
		Answer(callback, Reply(reply));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		UserId = string.Empty;
		AccessToken = string.Empty;
	}

	/// <summary>
	/// Graph API calls: GET "/me", "/{id}" (fields=...), "/me/friends" (friends with the game
	/// installed), "/me/invitable_friends" (the others), "/me/likes[/{page id}]"; any POST (an
	/// Open Graph story) answers a new id.
	/// </summary>
	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		if (!IsLoggedIn)
			Answer(callback, Fail(2500, "No user is logged in to the Facebook stand-in."));
		else if (method == HttpMethod.POST)
			Answer(callback, Reply(new JObject { { "id", UserId + "_" + NewId() } }));
		else
			Answer(callback, Get(query ?? string.Empty));
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		if (!IsLoggedIn)
		{
			Answer(callback, new FBResult(CANCELLED));
			return;
		}
		string to = string.IsNullOrEmpty(toId) ? UserId : toId;
		Debug.Log("Facebook stand-in: feed story to " + to + ": " + linkName);
		Answer(callback, Reply(new JObject { { "post_id", to + "_" + NewId() }, { "to", new JArray(to) } }));
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Request(message, to, callback);
	}

	public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data, string title, FacebookDelegate callback)
	{
		Request(message, to, callback);
	}

	/// <summary>
	/// The request dialog: sent to the given ids at once. Logged out, or with nobody to send to
	/// (no id given: the friend picker is not stood in), it answers as cancelled.
	/// </summary>
	static void Request(string message, string[] to, FacebookDelegate callback)
	{
		if (!IsLoggedIn || to == null || Array.TrueForAll(to, string.IsNullOrEmpty))
		{
			Answer(callback, new FBResult(CANCELLED));
			return;
		}
		Debug.Log("Facebook stand-in: request to " + string.Join(",", to) + ": " + message);
		Answer(callback, Reply(new JObject { { "request", NewId().ToString() }, { "to", new JArray(to) } }));
	}

	static FBResult Get(string query)
	{
		string path = query;
		string fields = null;
		int mark = query.IndexOf('?');
		if (mark >= 0)
		{
			path = query.Substring(0, mark);
			foreach (string pair in query.Substring(mark + 1).Split('&'))
				if (pair.StartsWith("fields="))
					fields = Uri.UnescapeDataString(pair.Substring("fields=".Length));
		}
		string[] parts = path.Trim('/').Split('/');
		JObject person = parts[0] == "me" || parts[0] == UserId ? me : FindFriend(parts[0]);
		if (person == null)
			return Fail(803, "The Facebook stand-in holds nobody with id \"" + parts[0] + "\".");
		if (parts.Length == 1)
			return Reply(Pick(person, fields));
		if (person != me)
			return Fail(100, "The Facebook stand-in answers lists for \"me\" only.");

		JArray list = new JArray();
		switch (parts[1])
		{
			case "friends":
			case "invitable_friends":
				bool installed = parts[1] == "friends";
				foreach (JToken friend in friends)
					if (friend is JObject && ((bool?)friend["installed"] ?? false) == installed)
						list.Add(Pick((JObject)friend, fields));
				break;
			case "likes":
				if (me["likes"] is JArray)
					foreach (JToken page in me["likes"])
						if (parts.Length < 3 || (string)page == parts[2])
							list.Add(new JObject { { "id", (string)page } });
				break;
			default:
				return Fail(100, "The Facebook stand-in does not answer \"" + path + "\".");
		}
		return Reply(new JObject { { "data", list } });
	}

	static JObject FindFriend(string id)
	{
		foreach (JToken friend in friends)
			if (friend is JObject && (string)friend["id"] == id)
				return (JObject)friend;
		return null;
	}

	/// <summary>
	/// The asked fields the file holds (id and name when none are asked), as the Graph API gives
	/// them: "picture.height(50)..." is read as picture, which is {"data":{"url":...}} built from
	/// the file's picture address (empty when the file has none).
	/// </summary>
	static JObject Pick(JObject person, string fields)
	{
		JObject result = new JObject { { "id", person["id"] } };
		foreach (string field in (fields ?? "id,name").Split(','))
		{
			string name = field.Trim();
			int end = name.IndexOfAny(new[] { '.', '(', '{' });
			if (end >= 0)
				name = name.Substring(0, end);
			if (name == "picture")
				result["picture"] = new JObject { { "data", new JObject { { "url", (string)person["picture"] ?? string.Empty }, { "is_silhouette", false } } } };
			else if (name.Length > 0 && person[name] != null)
				result[name] = person[name].DeepClone();
		}
		return result;
	}

	static FBResult Reply(JObject reply)
	{
		return new FBResult(reply.ToString(Formatting.None));
	}

	static FBResult Fail(int code, string message)
	{
		JObject error = new JObject { { "message", message }, { "type", "OAuthException" }, { "code", code } };
		return new FBResult(new JObject { { "error", error } }.ToString(Formatting.None), message);
	}

	static int NewId()
	{
		return ++lastId;
	}

	static void Answer(FacebookDelegate callback, FBResult result)
	{
		if (callback != null)
			callback(result);
	}
}
