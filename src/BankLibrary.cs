using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Products sold for real money through the store; the store knows them by identifier.
/// </summary>
[System.Serializable]
public class BankLibrary : BaseLibrary
{
	public static BankLibrary instance;

	[SerializeField]
	public List<BankLibItem> items = new List<BankLibItem>();

	public BankLibrary(JToken source)
	{
		foreach (JToken item in source)
		{
			BankLibItem bankItem = new BankLibItem();
			bankItem.id = (int)item["id"];
			bankItem.title = (string)item["title"];
			bankItem.identifier = (string)item["identifier"];
			bankItem.type = (string)item["type"];
			bankItem.currency = item.Value<int>("currency");
			bankItem.amount = item.Value<int>("amount");
			bankItem.price = item.Value<float>("price");
			bankItem.drops = new Drops(item["drops"]);
			items.Add(bankItem);
		}
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	/// <summary>
	/// The store identifiers of every product, in library order.
	/// </summary>
	public List<string> identifiers
	{
		get { return items.ConvertAll(item => item.identifier); }
	}

	/// <summary>
	/// The product of that store identifier, or null.
	/// </summary>
	public BankLibItem GetByIdentifier(string identifier)
	{
		return items.Find(item => item.identifier == identifier);
	}
}
