/*
 * Fills one orientation's page of the buy window in one of three layouts and forwards its two
 * buttons to the controller through the onCloseBtnClick and onBuyBtnClick delegates. SetBoost with
 * a boost library item shows title, description, price and a pack-size badge; SetBoost with a
 * market item hides the description and lists the offer's boosts as instantiated grid items;
 * SetBuff shows title, price, icon and description.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyBoostWindowView : MonoBehaviour {

	[SerializeField]
	private UISprite boostIcon;
	[SerializeField]
	private UILabel boostName;
	[SerializeField]
	private UILabel boostDescription;
	[SerializeField]
	private UIGrid boostsGrid; //Grid для бустов
	[SerializeField]
	private UILabel boostPrice;
	[SerializeField]
	private UILabel boostCountLabel;
	[SerializeField]
	private GameObject closeBtn;
	[SerializeField]
	private GameObject buyBtn;
	[SerializeField]
	private GameObject itemPrototype; //Используется для инициатилзации item'ов бустов

	public System.Action onCloseBtnClick;
	public System.Action onBuyBtnClick;
	
	
	public void SetBoost(BoostLibItem boost) {
		MarketLibItem market = MarketLibrary.instance.GetItemByBoost(boost.id);

		boostName.text = LocaleManager.instance.GetItem(boost.title);
		boostDescription.text = LocaleManager.instance.GetItem(boost.description);

		// Price text comes from the market entry found by boost id, not from any entry the
		// controller chose.
		boostPrice.text = market.price.count.ToString ();


		boostIcon.spriteName = boost.GetSpriteName();

		// Finds the first market offer whose drops hold exactly one boost of this id and takes its
		// count as the pack size; for example, an offer of 3 such boosts gives 3, so the badge
		// shows 3, while a pack of 1 or no match leaves the badge hidden.
		List<MarketLibItem> marketItems = MarketLibrary.instance.GetForMarket();
		List<BoostDropItem> boostItem;
		int countOfOnePack = 0;

		if(marketItems != null) {
			for (int i = 0; i < marketItems.Count; i++) {
				boostItem = marketItems[i].drops.GetBoostItems();

				if(boostItem != null && boostItem.Count == 1 && boostItem[0].libItem == boost.id) {
					countOfOnePack = boostItem[0].count;
					break;
				}
			}
		}

		if(countOfOnePack > 1) {
			boostCountLabel.text = countOfOnePack.ToString();
			boostCountLabel.gameObject.SetActive(true);
		} else {
			boostCountLabel.gameObject.SetActive(false);
		}
	}
	
	
	public void SetBoost(MarketLibItem marketItem) {
	
		boostName.text = LocaleManager.instance.GetItem(marketItem.title);
		
		boostPrice.text = marketItem.price.count.ToString ();
		
		boostIcon.spriteName = marketItem.GetSpriteName();

		boostDescription.gameObject.SetActive(false);
		// Activates the grid's parent object, which holds the list of boost items.
		boostsGrid.transform.parent.gameObject.SetActive(true);

		LoadBoosts(marketItem.drops.GetBoostItems());
	}


	public void SetBuff(MarketLibItem market) {

		//Language
		boostName.text = LocaleManager.instance.GetItem(market.title);

		//Price
		boostPrice.text = market.price.count.ToString ();

		//Image Path
		boostIcon.spriteName = market.GetSpriteName();

		//Описание
		boostDescription.text = LocaleManager.instance.GetItem(market.description);

	}
	
	//=============================PRIVATE================================//
	private void Start() {
		// Close reacts to the press event and passes on only the press-down edge; buy reacts to a
		// full click.
		UIEventListener.Get(closeBtn).onPress += OnCloseBtnClick;
		UIEventListener.Get(buyBtn).onClick += OnBuyBtnClick;
	}

	/************************************************************************/
	/* EVENTS                                                               */
	/************************************************************************/
	private void OnCloseBtnClick(GameObject button, bool isPressed) {
		if(isPressed) {
			if(onCloseBtnClick != null)
				onCloseBtnClick();
		}
	}

	private void OnBuyBtnClick(GameObject button) {
		if(onBuyBtnClick != null)
			onBuyBtnClick();
	}

	/************************************************************************/
	/* BOOSTS                                                               */
	/************************************************************************/
	private void LoadBoosts(List<BoostDropItem> boosts) {
		// Each call adds new items under the grid; nothing in this class removes earlier ones.
		foreach (BoostDropItem boost in boosts) {
			LoadBoost(boost);
		}
	}
	
	private void LoadBoost(BoostDropItem boost) {
		GameObject item = PrefabHelper.InstantiatePrefab(itemPrototype, boostsGrid.gameObject, true);
		item.transform.localPosition = Vector3.zero;
		WindowBoostBuyItem itemController = item.GetComponent<WindowBoostBuyItem>();
		itemController.Load(boost);
	}
}
