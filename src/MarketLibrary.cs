using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class MarketLibrary : BaseLibrary
{
	public static MarketLibrary instance;

	[SerializeField]
	public List<MarketLibItem> items = new List<MarketLibItem>();

	public MarketLibrary(JToken source)
	{
		foreach (JToken item in source)
			items.Add(new MarketLibItem(item));
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	/// <summary>
	/// What the market lists: the items of type "market".
	/// </summary>
	public List<MarketLibItem> GetForMarket()
	{
		return items.FindAll(item => item.type == "market");
	}

	/// <summary>
	/// The pack of that boost alone (a bundle that also holds it does not count), or null.
	/// </summary>
	public MarketLibItem GetItemByBoost(int boostID)
	{
		return items.Find(item => {
			List<BoostDropItem> boosts = item.drops.GetBoostItems();
			return item.drops.items.Count == 1 && boosts.Count == 1 && boosts[0].libItem == boostID;
		});
	}

	/// <summary>
	/// The lives purchase that gives exactly count lives; else the smallest that gives more, else
	/// the largest.
	/// </summary>
	public MarketLibItem GetLivePurchase(int count)
	{
		List<MarketLibItem> lives = items.FindAll(item => item.type == "lives");
		lives.Sort((a, b) => a.drops.GetLivesItem().count - b.drops.GetLivesItem().count);

		foreach (MarketLibItem item in lives)
		{
			if (item.drops.GetLivesItem().count >= count)
				return item;
		}
		return lives.Count > 0 ? lives[lives.Count - 1] : null;
	}
}
