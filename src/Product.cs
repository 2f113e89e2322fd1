/// <summary>
/// A product as the store lists it: its id, its name and its price as shown to the buyer.
/// </summary>
public class Product
{
	public string id;
	public string name;
	public string price;

	public Product(string id, string name, string price)
	{
		this.id = id;
		this.name = name;
		this.price = price;
	}
}
