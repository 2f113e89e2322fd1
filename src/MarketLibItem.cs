using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Something sold for game currency: a boost pack, a bundle, a buff, lives or an offer after a lost
/// level. type is "market" for what the market lists, "lives" or "lose" for the others.
/// </summary>
[System.Serializable]
public class MarketLibItem : BaseLibItem
{
	[SerializeField]
	public string description;

	[SerializeField]
	public string type;

	[SerializeField]
	public Price price = null;

	[SerializeField]
	public Drops drops = null;

	public MarketLibItem(JToken source)
	{
		id = (int)source["id"];
		title = (string)source["title"];
		description = (string)source["description"];
		type = (string)source["type"];
		price = new Price(source["price"]);
		drops = new Drops(source["drops"]);
	}

	/// <summary>
	/// The picture of the first boost it gives, else the icon of its drops.
	/// </summary>
	public string GetSpriteName()
	{
		if (drops.GetBoostItems().Count > 0)
			return BoostLibrary.instance.GetItem(drops.GetBoostItems()[0].libItem).GetSpriteName();
		return drops.GetIcon();
	}
}
