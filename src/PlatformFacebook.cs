using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Signs in through Facebook: the Facebook id becomes the "fb" account the game syncs with, the
/// profile fills the user's name, picture, sex and birthday, and the friends who play are sent with
/// the sync.
/// </summary>
public class PlatformFacebook : PlatformBase
{
	public static bool isInit = false;

	private static PlatformFacebook _instance;

	public static PlatformFacebook instance
	{
		get
		{
			if (_instance == null)
				_instance = new PlatformFacebook();
			return _instance;
		}
	}

	public void LogIn(Action successCallback, Action failCallback)
	{
		Action login = () => FB.Login("publish_actions, email, public_profile, user_friends", delegate(FBResult result)
		{
			if (!FB.IsLoggedIn)
			{
				failCallback();
				return;
			}
			SettingsManager.SetSettingValue(SettingsManager.SETTINGS.platform, GetName());
			SettingsManager.SetSettingValue(SettingsManager.SETTINGS.id, FB.UserId);
			successCallback();
		});

		if (isInit)
			login();
		else
			FB.Init(() => { isInit = true; login(); });
	}

	public override void GetMe()
	{
		FB.API("/me?fields=id,first_name,last_name,gender,birthday,picture.height(50).width(50)", Facebook.HttpMethod.GET, delegate(FBResult result)
		{
			if (result.Error == null)
			{
				JToken me = JToken.Parse(result.Text);
				UserData.instance.socialID = (string)me["id"];
				UserData.instance.firstName = (string)me["first_name"];
				UserData.instance.lastName = (string)me["last_name"];
				UserData.instance.sex = (string)me["gender"];
				UserData.instance.bdate = (string)me["birthday"];
				if (me["picture"] != null)
					UserData.instance.avatar = (string)me["picture"]["data"]["url"];
			}
			TryGetFriends();
		});
	}

	public override string GetName()
	{
		return "fb";
	}

	public override string GetUserId()
	{
		return FB.UserId;
	}

	/// <summary>
	/// The ids of the friends who have the game.
	/// </summary>
	public override void GetFriends()
	{
		FB.API("/me/friends?fields=id", Facebook.HttpMethod.GET, delegate(FBResult result)
		{
			List<string> friends = new List<string>();
			if (result.Error == null)
				foreach (JToken friend in JToken.Parse(result.Text)["data"])
					friends.Add((string)friend["id"]);
			OnGetAppFriendsDone(friends);
		});
	}

	public override void LogOut()
	{
		FB.Logout();
		SettingsManager.SetSettingValue(SettingsManager.SETTINGS.platform, "local");
		SettingsManager.SetSettingValue(SettingsManager.SETTINGS.id, "0");
		// The game goes on as this device's own player.
		if (UserData.HasLocalCopy())
			UserData.instance.LoadFromSave();
		else
			UserData.instance.Init();
		base.LogOut();
	}

	public override void ChangeProfile()
	{
		LogOut();
	}
}
