using System;

/// <summary>
/// Tells whether the game may use the network. The GAME_OFFLINE setting ("1" or "true") turns it
/// off, as a phone without a connection.
/// </summary>
public class InternetHelper
{
	public static bool Available()
	{
		string offline = Environment.GetEnvironmentVariable("GAME_OFFLINE");
		return offline != "1" && offline != "true";
	}
}
