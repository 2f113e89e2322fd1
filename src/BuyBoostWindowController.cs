/*
 * Runs a purchase window for one market offer, shown in a landscape and a portrait view that get
 * the same data and send their close and buy clicks to the same handlers. A caller fills both
 * views through one of the Load overloads, which also picks the market entry whose price and drops
 * a purchase uses. Buying either spends money, applies the drops and closes, or, when funds fall
 * short, closes and opens the bank or an offline notice. The close callback given to Load runs
 * from OnClosed, except after a failed purchase, which clears it.
 */
using UnityEngine;

public class BuyBoostWindowController : OrientableWindowController {

	/*INSPECTOR*/
	[SerializeField]
	private BuyBoostWindowView landscapeView;
	[SerializeField]
	private BuyBoostWindowView portraitView;

	/// <summary>
	/// Set only by the level overload of Load; while it is null, purchases are not written to the
	/// transaction log.
	/// </summary>
	private LevelLibItem levelLibItem;
	private BoostLibItem boostLib;
	private MarketLibItem marketLib;
	private System.Action closeCallback;
	
	
	/************************************************************************/
	/* PROTECTED                                                            */
	/************************************************************************/
	protected override void Start() {
		base.Start();

		landscapeView.onCloseBtnClick = OnCloseClick;
		portraitView.onCloseBtnClick = OnCloseClick;

		landscapeView.onBuyBtnClick = OnBuyClick;
		portraitView.onBuyBtnClick = OnBuyClick;
		
		Open (true);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}

	/************************************************************************/
	/* PUBLIC                                                               */
	/************************************************************************/
	public void Load (LevelLibItem levelLib, int boostID, System.Action closeCallback) {
		this.closeCallback = closeCallback;

		levelLibItem = levelLib;
		boostLib = BoostLibrary.instance.GetItem(boostID);
		// The price charged on buy comes from this market entry, looked up by boost id rather than
		// passed in.
		marketLib = MarketLibrary.instance.GetItemByBoost(boostID);
		
		portraitView.SetBoost(boostLib);
		landscapeView.SetBoost(boostLib);
	}

	public void Load (MarketLibItem marketItem, System.Action closeCallback) {
		this.closeCallback = closeCallback;

		//boost?
		int boostCount = marketItem.drops.GetBoostItems().Count;
		// Exactly one boost in the drops shows the boost page; an offer with two boosts and no
		// buffs, for example, falls through to the last branch, which lists each boost in a grid.
		if(boostCount == 1) {
			boostLib = BoostLibrary.instance.GetItem(marketItem.drops.GetBoostItems()[0].libItem);
			// marketLib becomes the market entry found for that boost, not marketItem itself, so
			// that entry's price and drops are what OnBuyClick uses.
			marketLib = MarketLibrary.instance.GetItemByBoost(boostLib.id);
			
			portraitView.SetBoost(boostLib);
			landscapeView.SetBoost(boostLib);
		}

		//buff?
		else if(marketItem.drops.GetBuffItems().Count > 0) {
			marketLib = marketItem;

			portraitView.SetBuff(marketItem);
			landscapeView.SetBuff(marketItem);
		}
		
		//other (lives, draw)
		else {
			marketLib = marketItem;
			
			portraitView.SetBoost(marketItem);
			landscapeView.SetBoost(marketItem);
		}
	}

	private string GetBoostPreviewName(BoostLibItem data) {
		switch (data.id) {
		case BoostLibrary.ID_GENERATE_COIN:
				return "item_9";
		case BoostLibrary.ID_GENERATE_CLEW:
				return "item_8";
		case BoostLibrary.ID_GENERATE_COLOR_BOMB:
				return "item_3";
		case BoostLibrary.ID_PRESTART_ADD_TIME_BOOST:
				return "item_6";
		default:
			return string.Empty;
		}
	}

	/************************************************************************/
	/* EVENTS                                                               */
	/************************************************************************/
	private void OnBuyClick() {
		if (!UserData.instance.money.TestCovers(marketLib.price)) {
			// Cleared so the caller's callback does not run on this close.
			closeCallback = null;
			Close(false, true);

			if(InternetHelper.Available())
				WindowsManager.instance.ShowBank();
			else {
				WindowsManager.instance.ShowInfo(
					LocaleManager.instance.GetItem("window-error-title"),
					LocaleManager.instance.GetItem("internet-alert")
				);
			}
		} else {
			UserData.instance.money.SubtractMoney(marketLib.price);
			UserData.instance.ApplyDrops(marketLib.drops);

			if (levelLibItem != null)
				LogTable.AddTransactionBuy(
					levelLibItem.id,
					LogTable.TransactionType.BOOST,
					marketLib.id,
					marketLib.price.count
				);	

			WindowsManager.instance.ShowPopup(LocaleManager.instance.GetItem("buy-complete"));
			Close(false, true);
		}
	}

	private void OnCloseClick() {
		Close(false, true);
	}

	protected override void OnClosed() {
		if (closeCallback != null) {
			closeCallback();
		}

		base.OnClosed();
	}
}
