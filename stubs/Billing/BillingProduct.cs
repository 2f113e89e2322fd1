// Stand-in for a product as the phone's app store billing service lists it: its id, the title
// shown to the buyer and the price as a display string.
public class BillingProduct
{
	public readonly string id;
	public readonly string title;
	public readonly string price;

	public BillingProduct(string id, string title, string price)
	{
		this.id = id;
		this.title = title;
		this.price = price;
	}
}
