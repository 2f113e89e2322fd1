// Stand-in for the 9Game SDK: the service is off here, so Init only logs.
using UnityEngine;

public class NineGame
{
	public void Init()
	{
		Debug.Log("NineGame: SDK is off here");
	}
}
