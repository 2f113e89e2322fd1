/// <summary>
/// One pack of the bank as the window shows it: the store's product id, the bank library
/// identifier, the price text and the amount of currency it gives.
/// </summary>
public class WindowBankItem
{
    public string id;

    public string identifier;

    public string price;

    public int amount;
}
