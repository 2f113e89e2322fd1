using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// What a purchase, bonus or gift gives. Source is a list of items, each with a type ("money",
/// "life", "boost", "buff") and that item's fields, for example
/// [{"type": "money", "currency": "currency2", "count": 10}, {"type": "boost", "libItem": 1, "count": 3}].
/// </summary>
[System.Serializable]
public class Drops
{
	[SerializeField]
	public List<BaseDropItem> items = new List<BaseDropItem>();

	public Drops(JToken source)
	{
		if (source == null)
			return;

		foreach (JToken item in source)
		{
			switch ((string)item["type"])
			{
			case "money":
				items.Add(item.ToObject<MoneyDropItem>());
				break;
			case "life":
				items.Add(item.ToObject<LifeDropItem>());
				break;
			case "boost":
				items.Add(item.ToObject<BoostDropItem>());
				break;
			case "buff":
				items.Add(item.ToObject<BuffDropItem>());
				break;
			default:
				Debug.Log("Drops: unknown drop type " + item["type"]);
				break;
			}
		}
	}

	public List<BoostDropItem> GetBoostItems()
	{
		return items.OfType<BoostDropItem>().ToList();
	}

	public List<BuffDropItem> GetBuffItems()
	{
		return items.OfType<BuffDropItem>().ToList();
	}

	/// <summary>
	/// The first lives item, or null when the drop gives no lives.
	/// </summary>
	public LifeDropItem GetLivesItem()
	{
		foreach (BaseDropItem item in items)
		{
			if (item is LifeDropItem)
				return item as LifeDropItem;
		}
		return null;
	}

	/// <summary>
	/// The total of the main currency ("currency2") that the drop gives.
	/// </summary>
	public int GetCurrency2Count()
	{
		int result = 0;
		foreach (BaseDropItem item in items)
		{
			MoneyDropItem money = item as MoneyDropItem;
			if (money != null && money.currency == "currency2")
				result += money.count;
		}
		return result;
	}

	/// <summary>
	/// The 75x75 icon of the first item's kind; empty for an empty drop.
	/// </summary>
	public string GetIcon()
	{
		if (items.Count == 0)
			return string.Empty;

		BaseDropItem first = items[0];
		if (first is MoneyDropItem)
			return "ico_bank_75x75";
		if (first is LifeDropItem)
			return "ico_life_75x75";
		if (first is BoostDropItem)
			return "ico_boost_75x75";
		return "ico_buff_75x75";
	}
}
