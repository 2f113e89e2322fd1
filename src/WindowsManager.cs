using System;
using UnityEngine;

/// <summary>
/// Opens the game's windows and keeps the list of the open ones.
/// </summary>
public class WindowsManager : MonoBehaviour
{
	public static WindowsManager instance
	{
		get;
		private set;
	}

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public int GetOpenWindowsCount()
	{
		throw new NotImplementedException();
	}

	public bool HasNoOpenWindows()
	{
		throw new NotImplementedException();
	}

	public void ShowConfirm(string text, Action<bool> callback)
	{
		throw new NotImplementedException();
	}

	public void ShowAlert(string text, Action<bool> callback)
	{
		throw new NotImplementedException();
	}

	public void ShowInfo(string title, string text, Action callback = null)
	{
		throw new NotImplementedException();
	}

	public void ShowPopup(string text)
	{
		throw new NotImplementedException();
	}

	public void ShowSettings()
	{
		throw new NotImplementedException();
	}

	public void ShowTutorialHelp(int scenarioID, Action callback)
	{
		throw new NotImplementedException();
	}
}
