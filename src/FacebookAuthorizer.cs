using System;
using UnityEngine;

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
		throw new NotImplementedException();
	}
}
