// Stand-in for the local-notification plug-in: a phone with notifications off. The calls only
// log.
using UnityEngine;

public static class MobileNotification
{
	public static void Init()
	{
		Debug.Log("MobileNotification: local notifications are off here");
	}

	public static void CancelAll()
	{
		Debug.Log("MobileNotification: CancelAll, nothing scheduled");
	}
}
