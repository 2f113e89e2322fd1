/// <summary>
/// The game's local notifications, on the device's notification service.
/// </summary>
public class AppNotification
{
	public static void Init()
	{
		MobileNotification.Init();
	}

	public static void Clear()
	{
		MobileNotification.CancelAll();
	}
}
