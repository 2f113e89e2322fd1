using System;

/// <summary>
/// A social platform the player signs in with and syncs through.
/// </summary>
public interface IPlatform
{
	string GetName();
	string GetUserId();
	void SignIn(Action<bool> successCallback, Action failCallback);
	void GetMe();
	void GetFriends();
	void Sync(Action<bool> successCallback, Action failCallback);
	void LogOut();
}
