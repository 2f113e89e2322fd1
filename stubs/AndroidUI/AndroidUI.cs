// Stand-in for the Android system-UI plug-in (full screen, navigation bar): no phone screen
// here, so the calls do nothing.
public static class AndroidUI
{
	public static void EnableFullScreen()
	{
	}

	public static void HideNavigationBar()
	{
	}
}
