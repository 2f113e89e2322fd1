// Stand-in for the Google Cloud Messaging push plug-in: a phone with push off. It logs the
// calls, never registers, and gives an empty registration id.
using UnityEngine;

public static class GCM
{
	public static void Initialize()
	{
		Debug.Log("GCM: push is off here");
	}

	public static void Register(string[] senderIds)
	{
		Debug.Log("GCM: Register ignored, push is off");
	}

	public static bool IsRegistered()
	{
		return false;
	}

	public static string GetRegistrationId()
	{
		return string.Empty;
	}
}
