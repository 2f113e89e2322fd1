// Stand-in for the Trialpay offer-wall plug-in's integration interface, as TrialpayManager
// calls it.
public interface ITrialpayIntegration
{
	void registerUnitySendMessage(string gameObjectName, string methodName);
	void openOfferwall(string vic, string sid);
}
