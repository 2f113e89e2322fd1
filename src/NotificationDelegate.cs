using UnityEngine;

/// <summary>
/// Lives on Main and takes the notification side of the app's lifecycle.
/// </summary>
public class NotificationDelegate : MonoBehaviour
{
	/// <summary>
	/// A quit on purpose drops the pending notifications.
	/// </summary>
	public void QuitGame()
	{
		AppNotification.Clear();
	}
}
