using UnityEngine;

/// <summary>
/// name is the key of the currency in the player's money and in prices ("currency2").
/// </summary>
[System.Serializable]
public class CurrencyLibItem : BaseLibItem
{
	[SerializeField]
	public string name;
}
