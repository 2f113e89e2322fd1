using System.Collections.Generic;

/// <summary>
/// A VK account kept in the settings. The VK SDK is not in this game, so there is no profile or
/// friend list to read: the account syncs with the server as it is.
/// </summary>
public class PlatformVK : PlatformBase
{
	private static PlatformVK _instance;

	public static PlatformVK instance
	{
		get
		{
			if (_instance == null)
				_instance = new PlatformVK();
			return _instance;
		}
	}

	public override void GetMe()
	{
		TryGetFriends();
	}

	public override string GetName()
	{
		return "vk";
	}

	public override string GetUserId()
	{
		return SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id);
	}

	public override void GetFriends()
	{
		OnGetAppFriendsDone(new List<string>());
	}

	public override void ChangeProfile()
	{
		LogOut();
	}
}
