using UnityEngine;

/// <summary>
/// The market: the items of the market library with their prices; a tap on one opens the buy window
/// with it; back to the map.
/// </summary>
public class MarketUI : BaseUI
{
	[SerializeField]
	private UIGrid itemsGrid;
	[SerializeField]
	private GameObject itemPrototype;
	[SerializeField]
	private GameObject backBtn;

	protected override void Start()
	{
		base.Start();
		GlobalSceneManager.instance.HideSplash();
		UIEventListener.Get(backBtn).onClick += OnBackClick;
		ShowItems();
	}

	/// <summary>
	/// A button for each item the market lists, but for a buff the player holds: its icon, title and price.
	/// </summary>
	private void ShowItems()
	{
		itemPrototype.SetActive(false);
		foreach (MarketLibItem item in MarketLibrary.instance.GetForMarket())
		{
			if (IsHeldBuff(item))
				continue;
			GameObject button = NGUITools.AddChild(itemsGrid.gameObject, itemPrototype);
			button.name = "item_" + item.id;
			button.SetActive(true);
			button.transform.FindChild("icon").GetComponent<UISprite>().spriteName = item.GetSpriteName();
			button.transform.FindChild("title").GetComponent<UILabel>().text = LocaleManager.instance.GetItem(item.title);
			button.transform.FindChild("price").GetComponent<UILabel>().text = item.price.count.ToString();
			UIEventListener.Get(button).onClick += OnItemClick;
		}
		itemsGrid.Reposition();
	}

	private void OnItemClick(GameObject btn)
	{
		int id = System.Convert.ToInt32(btn.name.Substring("item_".Length));
		MarketLibItem item = MarketLibrary.instance.items.Find(market => market.id == id);
		WindowsManager.instance.ShowBoostBuy(item, delegate
		{
			if (IsHeldBuff(item))
			{
				btn.SetActive(false);
				itemsGrid.Reposition();
			}
		});
	}

	/// <summary>
	/// A buff is held once (UserData.AddBuff), so its item goes from the market once bought.
	/// </summary>
	private bool IsHeldBuff(MarketLibItem item)
	{
		return item.drops.GetBuffItems().Exists(buff => UserData.instance.buffs.ContainsKey(buff.id));
	}

	/// <summary>
	/// As Escape in the market: saved, then the map.
	/// </summary>
	private void OnBackClick(GameObject btn)
	{
		UserData.instance.Save();
		GlobalSceneManager.instance.ShowMap();
	}
}
