using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class CurrencyLibrary : BaseLibrary
{
	public static CurrencyLibrary instance;

	/// <summary>
	/// The names of every currency, the keys that prices and the player's money are read by. They
	/// match the names of the library's items.
	/// </summary>
	public static readonly string[] CURRENCY = { "currency1", "currency2" };

	[SerializeField]
	public List<CurrencyLibItem> items = new List<CurrencyLibItem>();

	public CurrencyLibrary(JToken source)
	{
		items = source.ToObject<List<CurrencyLibItem>>();
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	public CurrencyLibItem GetItem(int id)
	{
		return GetBaseItem(id) as CurrencyLibItem;
	}
}
