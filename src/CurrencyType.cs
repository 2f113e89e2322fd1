/// <summary>
/// Currency library ids.
/// </summary>
public static class CurrencyType
{
	public const int MONEY = 2;
}
