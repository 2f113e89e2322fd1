using System.Collections.Generic;

/// <summary>
/// This device's own player, with no social account: no profile and no friends, and syncing does
/// not make the player synchronized.
/// </summary>
public class PlatformLocal : PlatformBase
{
	private static PlatformLocal _instance;

	public static PlatformLocal instance
	{
		get
		{
			if (_instance == null)
				_instance = new PlatformLocal();
			return _instance;
		}
	}

	public override void GetMe()
	{
		GetFriends();
	}

	public override string GetName()
	{
		return "local";
	}

	public override string GetUserId()
	{
		return "0";
	}

	public override void GetFriends()
	{
		FriendsManager.appFriendsForSync = new List<string>();
		Sync(onSyncSuccess, onSyncFail);
	}

	public override void ChangeProfile()
	{
		LogOut();
	}
}
