// Stand-in for the Trialpay offer-wall plug-in: a phone without the service. It opens no
// offer wall and never sends the callback message.
using UnityEngine;

public class TrialpayIntegration : ITrialpayIntegration
{
	static TrialpayIntegration instance;

	public static ITrialpayIntegration getInstance()
	{
		if (instance == null)
			instance = new TrialpayIntegration();
		return instance;
	}

	public void registerUnitySendMessage(string gameObjectName, string methodName)
	{
		// No offer wall, so there is never a callback to send.
	}

	public void openOfferwall(string vic, string sid)
	{
		Debug.Log("Trialpay: offer wall is off here, nothing opened");
	}
}
