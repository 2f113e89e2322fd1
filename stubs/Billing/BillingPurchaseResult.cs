// Stand-in for the purchase states the phone's app store billing service answers with.
public enum BillingPurchaseResult
{
	Paid,
	Canceled
}
