using UnityEngine;

/// <summary>
/// An amount of one currency, named as in CurrencyLibrary.CURRENCY (e.g. "currency2").
/// </summary>
[System.Serializable]
public class MoneyDropItem : BaseDropItem
{
	[SerializeField]
	public string currency;

	[SerializeField]
	public int count = 0;
}
