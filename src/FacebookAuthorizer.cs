using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The login button's work: signs in through Facebook, syncs the account with the server, loads
/// its friends, then calls onSuccess; a failed or cancelled login, or no network, calls onFail.
/// </summary>
public class FacebookAuthorizer
{
	private GameObject button;
	private Action onSuccess;
	private Action onFail;

	public FacebookAuthorizer(GameObject button, Action onSuccess)
		: this(button, onSuccess, null)
	{
	}

	public FacebookAuthorizer(GameObject button, Action onSuccess, Action onFail)
	{
		this.button = button;
		this.onSuccess = onSuccess;
		this.onFail = onFail;
	}

	public void Authorize()
	{
		if (!InternetHelper.Available())
		{
			Fail();
			return;
		}
		PlatformFacebook.instance.SignIn(OnSignIn, Fail);
	}

	private void OnSignIn(bool profileChange)
	{
		// The friends of the account signed in with replace those held before.
		if (FriendsManager.friendsList != null)
			FriendsManager.Clear();
		FriendsManager.Get(true, delegate(List<BaseFriendData> friends)
		{
			if (onSuccess != null)
				onSuccess();
		});
	}

	private void Fail()
	{
		Debug.Log("Facebook authorization failed");
		if (onFail != null)
			onFail();
	}
}
