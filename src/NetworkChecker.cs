using System;

public class NetworkChecker
{
	/// <summary>
	/// Runs the action when the network is there; otherwise the fail action runs, or without one the
	/// player is told to check the connection.
	/// </summary>
	public static void CheckConnection(Action onConnected, Action onFail = null)
	{
		if (InternetHelper.Available())
			onConnected();
		else if (onFail != null)
			onFail();
		else
			WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("check-network-connection"));
	}
}
