/*
 * Shows the out-of-lives window, which offers buying the missing lives for money plus a social
 * button, in an authorised or unauthorised layout per orientation. Start picks the layout from a
 * synchronisation setting, wires the buttons, lets the base class activate the layout for the
 * current orientation, then fills the price, offer text and balance. Enough money spends it, logs
 * the purchase, applies the drops and closes; too little opens the bank when online or shows an
 * offline notice and keeps the window open.
 */
using UnityEngine;

public class NoLivesWindowController : OrientableWindowController {
	
	/// <summary>
	/// Point at the Normal or NoAuth view pair chosen in SetViewControllers; null until then.
	/// </summary>
	private NoLivesWindowView viewLandscape;
	private NoLivesWindowView viewPortrait;

	[SerializeField]
	private GameObject uiLandscapeNoAuth;
	[SerializeField]
	private GameObject uiPortraitNoAuth;
	
	[SerializeField]
	private GameObject uiLandscapeNormal;
	[SerializeField]
	private GameObject uiPortraitNormal;

	[SerializeField]
	private NoLivesWindowView viewLandscapeNoAuth;
	[SerializeField]
	private NoLivesWindowView viewPortraitNoAuth;

	[SerializeField]
	private NoLivesWindowView viewLandscapeNormal;
	[SerializeField]
	private NoLivesWindowView viewPortraitNormal;
	
	private MarketLibItem marketItem = null;
	private GameObject askLifeGroup;
	
	protected override void Start() {
		// Must run before SetButtons, which subscribes to these views, and before base.Start,
		// whose orientation update activates uiLandscape or uiPortrait as assigned here.
		SetViewControllers();
		SetButtons();

		base.Start();

		LoadMarketItem();
		RefreshMoneyCountLabel();

		//Отключить кнопку попросить жизни при большом кол-во отправленных запросов
		if(UserData.instance.sendRequestCount > Controls .instance .sendRequestLimit )
		{
			Debug.Log("YOU EXCEEDED REQUEST DAILY LIMIT");
			askLifeGroup = GameObject.Find ("LivesAsk");
			askLifeGroup.SetActive(false);

			GameObject bg = GameObject.FindGameObjectWithTag("WindowNoLivesBg");
			bg.GetComponent<UIWidget>().SetDimensions(440, 400);
		}

		Open(true);
	}
	
	private void SetButtons() {
		UIEventListener.Get(viewLandscape.closeBtn).onPress += OnCloseClick;
		UIEventListener.Get(viewPortrait.closeBtn).onPress += OnCloseClick;
		
		UIEventListener.Get(viewLandscape.buyBtn).onClick += OnBuyClick;
		UIEventListener.Get(viewPortrait.buyBtn).onClick += OnBuyClick;		

		UIEventListener.Get(viewLandscape.socialBtn).onClick += OnSocialClick;
		UIEventListener.Get(viewPortrait.socialBtn).onClick += OnSocialClick;		
	}
	
	private void SetViewControllers() {
		// All four roots start inactive; the orientation update then activates only the chosen
		// pair's root for the current orientation.
		uiLandscapeNoAuth.SetActive(false);
		uiPortraitNoAuth.SetActive(false);
		uiLandscapeNormal.SetActive(false);
		uiPortraitNormal.SetActive(false);
		
		if(IsAuth()) {
			viewLandscape = viewLandscapeNormal;
			viewPortrait = viewPortraitNormal;

			uiLandscape = uiLandscapeNormal;
			uiPortrait = uiPortraitNormal;
			
		} else {
			viewLandscape = viewLandscapeNoAuth;
			viewPortrait = viewPortraitNoAuth;

			uiLandscape = uiLandscapeNoAuth;
			uiPortrait = uiPortraitNoAuth;
		}		
	}

	private bool IsAuth() {
		// Counts as authorised only when the stored setting equals the exact string "true".
		return SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true";
	}

	private void LoadMarketItem() {
		// Example: a maximum of 5 lives with 2 left gives 3, so the offer for 3 lives is fetched;
		// with full lives the difference is 0, marketItem stays null, the labels are left as they
		// are and buy clicks do nothing.
		int livesDiff = UserData.instance.life.maxCount - UserData.instance.life.count;
		
		if(livesDiff > 0) {		 
			marketItem = MarketLibrary.instance.GetLivePurchase(livesDiff);
			
			string buyCount = marketItem.price.count.ToString();
			viewPortrait.SetBuyCountLabelText(buyCount);
			viewLandscape.SetBuyCountLabelText(buyCount);
			
			string buyText = LocaleManager.instance.GetItem("buy-lives", "{count}", marketItem.drops.GetLivesItem().count);
			viewPortrait.SetBuyLabelText(buyText);
			viewLandscape.SetBuyLabelText(buyText);			
		}
	}
	
	private void RefreshMoneyCountLabel() {
		// The balance label shows the money currency.
		CurrencyLibItem currencyLib = CurrencyLibrary.instance.GetItem(CurrencyType.MONEY);
		string moneyText = UserData.instance.money.GetCount(currencyLib).ToString();
		viewLandscape.SetMoneyCountLabelText(moneyText);
		viewPortrait.SetMoneyCountLabelText(moneyText);
	}
	
	/************************************************************************/
	/* EVENTS                                                               */
	/************************************************************************/		
	protected void OnCloseClick(GameObject btn, bool isPressed) {
		if(isPressed) {
			Close(false, true);
		}
	}
	
	private void OnBuyClick(GameObject btn) {
		if(marketItem == null) return;
		
		if(!UserData.instance.money.TestCovers(marketItem.price)) {
			if(!InternetHelper.Available()) {
				WindowsManager.instance.ShowInfo(
					LocaleManager.instance.GetItem("window-error-title"),
					LocaleManager.instance.GetItem("internet-alert")
					);
			} else {
				Close(false, true);
				WindowsManager.instance.ShowBank();
			}
		} else {
			UserData.instance.money.SubtractMoney(marketItem.price);
			LogTable.AddTransactionBuy(UserData.instance.levelStatistics.currentLevel, LogTable.TransactionType.MARKET, marketItem.id, marketItem.price.count);					
			UserData.instance.ApplyDrops(marketItem.drops);
			Close(false, true);
		}
	}

	private void OnSocialClick(GameObject btn) {
		if(IsAuth()) {
			// When authorised, the friends list opens only through NetworkChecker's callback,
			// which also closes this window.
			NetworkChecker.CheckConnection(ShowFriends);
		} else {
			// Without authorisation the button starts a Facebook authorisation, passed a callback
			// that calls ShowMap(0).
			FacebookAuthorizer authData = new FacebookAuthorizer(btn, () => {
				GlobalSceneManager.instance.ShowMap(0);
			}, null);
			authData.Authorize();
		}
	}

	private void ShowFriends() {
		WindowsManager.instance.ShowAllFriends(false);
		Close(false,true);
	}

	private void OnNotificationDone(string response){
		WindowsManager.instance.HideLoading(true);
	}
}
