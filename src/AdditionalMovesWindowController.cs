/*
 * Offers a way to keep playing a lost level: buy the losing boost with in-game money, or send a
 * Facebook request to one friend. Load picks the authorized or unauthorized view, wires its
 * buttons, shows the balance and prices the market item. Unless help was already asked for this
 * level, it then fetches invitable friends. A random friend fills the ask section and makes the
 * background taller. A purchase subtracts money, applies the boost or calls onBuyBoost, raises the
 * shared price delta on Controls and resumes play. A friend request that succeeds applies a friend
 * variant of the boost instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;
using Newtonsoft.Json.Linq;
using PFExtensions;

public class AdditionalMovesWindowController : WindowController 
{
	private AdditionalMovesWindowView currentView;
	// uiNoAuth and uiNormal used to separate player balance label interaction & ask friends section
	[SerializeField] private GameObject uiNoAuth;
	[SerializeField] private GameObject uiNormal;
	[SerializeField] AdditionalMovesWindowView viewNoAuth;
	[SerializeField] AdditionalMovesWindowView viewNormal;

	private LevelData levelData;
	[SerializeField]private GameObject goalsContent;
	[SerializeField]private GameObject askSection;
	[SerializeField]private GameObject conditionItemPrefab;
	private MarketLibItem marketItem;
	private int marketItemPrice;

	private string viralityFriendId;
	[SerializeField]private DownloadTexTop viralityFriendAvatar;
	[SerializeField]private UILabel viralityFriendName;

	private BoostLibItem boostLoosing;
	private System.Action onBuyBoost;

	protected virtual void Start(){
		base.Start();

		askSection.SetActive(false);
		// The ask section starts hidden and the background is 405 high. OnFilterGet raises it to
		// 551 when a friend is found.
		background.GetComponent<UISprite>().height = 405;
	}

	public void Load(LevelData levelData, BoostLibItem boostLoosing, System.Action onBuyBoost = null){
		this.boostLoosing = boostLoosing;
		this.onBuyBoost = onBuyBoost;

		UserData.instance.InitializeViralityFriends();
		this.levelData = levelData;

		SetViewController();
		SetButtons();
		RefreshMoneyCountLabel();
		LoadMarketItem();

		Open();

		// helpAsked is set by AskFriends, so a level that already sent a request does not query
		// friends again.
		if(levelData.helpAsked){
			return;
		}

		if( InternetHelper.Available() && PlatformFacebook.isInit){

			FB.API("/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50)", HttpMethod.GET, OnFilterGet);

		}

	}

	private void TryThis()
	{
		if (this == null) {
			Debug.Log("this is null");
		} else {
			Debug.Log("this is not null");
		}
	}


	private void OnFilterGet(FBResult result) {

		// A null result, an error, or empty text leaves the ask section hidden.
		if(result == null ||result.Error != null || result.Text == string.Empty)
			return;

		JToken accountDetails = JToken.Parse(result.Text);

		List<string> id = new List<string>();
		List<string> picUrl = new List<string>();
		
		List<string> firstName = new List<string>();
		List<string> lastName = new List<string>();

		// Expects a "data" array whose entries carry id, picture.data.url, first_name and
		// last_name. The four lists are filled in step, so a single index addresses one friend
		// across all of them.
		foreach (JToken friend in accountDetails["data"]){
			id.Add(friend[@"id"].ToString());
			picUrl.Add(friend[@"picture"][@"data"][@"url"].ToString());
					
			firstName.Add(friend[@"first_name"].ToString());
			lastName.Add(friend[@"last_name"].ToString());

		}

		if(id.Count>0)
		{
			// The integer Random.Range excludes its upper bound. With 4 friends the index is 0 to
			// 3.
			int random=Random.Range(0,id.Count);
			viralityFriendId=id[random];
			// The response arrives asynchronously. If askSection no longer exists by then, the
			// method stops before touching the UI.
			if(this.askSection == null)
				return;
			this.askSection.SetActive(true);
			background.GetComponent<UISprite>().height = 551;
			Reposition();
			viralityFriendAvatar.url=picUrl[random];
			viralityFriendName.text=firstName[random]+" "+lastName[random];
			viralityFriendAvatar.gameObject.SetActive(true);
		}
	}

	private void SetViewController(){
		uiNoAuth.SetActive(false);
		uiNormal.SetActive(false);
		// Players who are synchronized, or who are offline, get the normal view. Everyone else
		// gets the no-auth view. currentView must be set before SetButtons, RefreshMoneyCountLabel
		// and LoadMarketItem use it.
		if(IsAuth() || !InternetHelper.Available()){
			currentView = viewNormal;
			uiNormal.SetActive(true);
		}
		else if(!IsAuth()){
			currentView = viewNoAuth;
			uiNoAuth.SetActive(true);
		}
	}

	private bool IsAuth(){
		return SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true"; 
	}

	private void SetButtons(){

		// Close listens to onPress rather than onClick. OnCloseClick acts only on the press-down
		// event.
		UIEventListener.Get(currentView.closeBtn).onPress += OnCloseClick;
		UIEventListener.Get(currentView.buyBtn).onClick += OnBuyClick;
		UIEventListener.Get(currentView.socialBtn).onClick += OnSocialClick;
		
	}

	private void RefreshMoneyCountLabel(){
		CurrencyLibItem currency = CurrencyLibrary.instance.GetItem(CurrencyType.MONEY); 
		string count = UserData.instance.money.GetCount(currency).ToString();
		currentView.SetMoneyCountLabelText(count);
		
	}

	/// <summary>
	/// Lays the condition items out two per row. Example: items 40 high and 100 wide, with more
	/// than 2 items. The first row sits at y 35, with x 0 and 105. The third item starts a new row
	/// at y 35 - 50 = -15 and x 0.
	/// </summary>
	private void LoadConditions(){

		List<LevelFailConditionItemController> items = CreateItems();
		
		float x = 0f;
		float y = 0f;
		
		if(items.Count > 2) {
			y = items[0].GetHeight() - 5f;
		}
		
		for(int i = 0; i < items.Count; i++) {
			if(i != 0 && i % 2 == 0) {
				y -= items[0].GetHeight() + 10f;
				x = 0;
			}
			items[i].transform.localPosition = new Vector3(x, y, 0);
			x += items[i].GetWidth() + 5;
		}
	}
	
	
	private List<LevelFailConditionItemController> CreateItems() {
		
		List<LevelFailConditionItemController> conditions = new List<LevelFailConditionItemController>();
		// The first item is created with a null condition, and one more item follows for each
		// level condition.
		conditions.Add(CreateCondition());
		foreach(BaseLevelCondition conditionLib in levelData.levelLib.conditions.allConditions) {
			conditions.Add(CreateCondition(conditionLib));
		}
		return conditions;
	}

	private LevelFailConditionItemController CreateCondition(BaseLevelCondition condition = null) {
		LevelFailConditionItemController item = NGUITools.AddChild(goalsContent, conditionItemPrefab).GetComponent<LevelFailConditionItemController>();
		item.Load(condition, levelData);
		return item;
	}

	private void OnCloseClick(GameObject btn, bool isPressed) {
		if(isPressed) {
			Close(false, true);
			// Before the level-fail window opens, the friend invite limits are written to
			// invite.dat under the persistent data path.
			FriendsManager.WriteDicToFile(FriendsManager.GetFriendsInviteLim(), FileManager.GetPersistentDataPath() + "/VK_NOTIFICATION/invite.dat");
			WindowsManager.instance.ShowLevelFail(levelData);
		}

	}

	private void OnBuyClick(GameObject btn)
	{
		Price price = new Price();
		// The price uses the name of the currency with id 2 and the amount computed in
		// LoadMarketItem, which already includes the accumulated price delta.
		price.SetManual(CurrencyLibrary.instance.GetItem(2).name, marketItemPrice);
		
		if(!UserData.instance.money.TestCovers(price)) {

			// When the player cannot afford it and is offline, only an error is shown and the
			// window stays open.
			if( !InternetHelper.Available()) {
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
				return;
			}

			Close(false, true);
			WindowsManager.instance.ShowBank( 
				delegate {
				// Once the bank closes, this window is opened again with the same level, boost and
				// callback.
				WindowsManager.instance.ShowAdditionalMoves(levelData, boostLoosing, onBuyBoost); 
				});

			return;
		}
		
		UserData.instance.money.SubtractMoney(price);
		
		levelData.useTurns = true;
		LogTable.AddTransactionBuy( PlayPanel.instance.level.levelLib.id , LogTable.TransactionType.BOOST, marketItem.id, price.count );

		BoostLibItem item = BoostLibrary.instance.GetItem(boostLoosing.id);
		// The bomb-timer reload boost only calls onBuyBoost. Every other boost is applied to
		// levelData and also grants the market item's drops.
		if (boostLoosing.id != BoostLibrary.ID_RELOAD_TIME_ON_BOMB) {
			levelData.ApplyRestrictionBoost(item, item.effectCounter);
			UserData.instance.ApplyDrops(marketItem.drops);

			if (levelData.levelLib.restriction.isTurnType == true) {
				// Each purchase raises restrictionFailedBoostPriceDelta, so the next offer costs
				// more. Example: base 10 and a turn delta of 5 give 10, then 15, then 20.
				Controls.instance.restrictionFailedBoostPriceDelta += Controls.instance.turnRestrictionFailedBoostPriceDelta;
			} else {
				Controls.instance.restrictionFailedBoostPriceDelta += Controls.instance.timeRestrictionFailedBoostPriceDelta;
			}

			if (boostLoosing.id == BoostLibrary.ID_ADDITIONAL_TURNS_AFTER_LOSE) {
				// The level state is saved only after the additional-turns-after-lose boost.
				PlayPanel.instance.SaveLevelState();
			}
		} else {
			if (onBuyBoost != null) {
				onBuyBoost();
			}

			Controls.instance.restrictionFailedBoostPriceDelta += Controls.instance.bombTimerReloadBoostPriceDelta;
		}

		Close(false, true);
		PlayPanel.instance.isPrimaryPlayLoop = false;
		PlayPanel.instance.ResumeGame();
		PlayPanel.instance.Resume();
	}

	private void OnSocialClick(GameObject btn)
	{

		if (IsAuth()) {
			AskFriends();
		} else {

			FacebookAuthorizer facebookAuthorizer = new FacebookAuthorizer(
			    btn,
			    delegate { GlobalSceneManager.instance.ShowMap(); },
			    null
			);

			facebookAuthorizer.Authorize();
		}
	}

	private void AskFriends() {

		// This is set before the request is sent, so a cancelled request still stops the friend
		// query the next time the window opens.
		levelData.helpAsked = true;

		string message = LocaleManager.instance.GetItem("come-play");
		
		WindowsManager.instance.ShowLoading();

		FB.AppRequest(
			message: message,
			to: new[] { viralityFriendId },
			filters: null,
			excludeIds: null,
			maxRecipients: null,
			data: "",
			title: "",
			callback: (FBResult result) => {
				
				WindowsManager.instance.HideLoading(true);
				
				// An empty response closes the loading overlay and leaves the window open, with no
				// boost applied.
				if (string.IsNullOrEmpty(result.Text))
					return;
				JToken responseCallback = JToken.Parse(result.Text);

				levelData.helpAsked = true;
				// A reward is granted only when the response contains a "request" key.
				// Turn-limited levels get the friend turns boost, and time-limited levels get the
				// friend time boost.
				if(responseCallback[@"request"] != null) { 
					if (boostLoosing.id != BoostLibrary.ID_RELOAD_TIME_ON_BOMB) {
						BoostLibItem boost;
						if (levelData.levelLib.restriction.isTurnType == true) {
							boost = BoostLibrary.instance.GetItem(BoostLibrary.ID_ADDITIONAL_TURNS_AFTER_LOSE_BY_FRIEND);
						} else {
							boost = BoostLibrary.instance.GetItem(BoostLibrary.ID_ADDITIONAL_TIME_AFTER_LOSE_BY_FRIEND);
						}
						levelData.ApplyRestrictionBoost(boost, boost.effectCounter);
					} else {
						if (onBuyBoost != null) {
							onBuyBoost();
						}
					}

					LogTable.AddTransactionPlatformAction( ViralityLibrary.instance.GetByType(ViralityType.FRIEND_INTEGRATION).id, false, UserData.instance.socialID, viralityFriendId, "send");
					PlayPanel.instance.isPrimaryPlayLoop = false;
					PlayPanel.instance.ResumeGame();
					PlayPanel.instance.Resume();
					Close(false, true);
		}
				
				return;
			});
	}

	public void OnNotificationDone(string response) {
		WindowsManager.instance.HideLoading(true);
	}

	private void LoadMarketItem() {

		// When the level has no boosts after losing, marketItem stays unset and the buy labels are
		// not filled.
		if(levelData.levelLib.boostAfterLosing.Count == 0) {
			return;
		}
		// Both time boosts look up the market item for the paid time boost first. If that returns
		// null, they fall back to the friend variant.
		if (boostLoosing.id == BoostLibrary.ID_ADDITIONAL_TIME_AFTER_LOSE || boostLoosing.id == BoostLibrary.ID_ADDITIONAL_TIME_AFTER_LOSE_BY_FRIEND) {
			marketItem = MarketLibrary.instance.GetItemByBoost( BoostLibrary.ID_ADDITIONAL_TIME_AFTER_LOSE );
			if (marketItem == null) {
				marketItem = MarketLibrary.instance.GetItemByBoost( BoostLibrary.ID_ADDITIONAL_TIME_AFTER_LOSE_BY_FRIEND );
			}
		} else {
			marketItem = MarketLibrary.instance.GetItemByBoost( boostLoosing.id );
		}


		if(marketItem.drops == null) {
			return;
		}
		
		marketItemPrice = marketItem.price.count + Controls.instance.restrictionFailedBoostPriceDelta;
		
		// Keeps the first character of the buy text and lowercases the rest, then appends the
		// localized item title. For example, "BUY" becomes "Buy ".
		string buyText = LocaleManager.instance.GetItem("window-additional-moves-buy").Substring(0, 1) + LocaleManager.instance.GetItem("window-additional-moves-buy").Substring(1).ToLower() + " " + LocaleManager.instance.GetItem(marketItem.title);
		currentView.SetBuyLabelText(buyText);
		string description = LocaleManager.instance.GetItem("window-additional-moves-description");
		// Two specific market item ids swap in their own description keys.
		if(marketItem.id == 16) {
			description = LocaleManager.instance.GetItem("window-additional-moves-description-time");
		} else if(marketItem.id == 49) {
			description = LocaleManager.instance.GetItem("window-additional-moves-description-bomb");	
		}
		currentView.SetDescriptionLabelText(description);
		string systemLanguage = Main.GetApplicationSystemLanguage();
		// For these language codes the description label spacing is set to 0.
		if (systemLanguage == "ko" || systemLanguage == "zh_s" || systemLanguage == "zh_tr" || systemLanguage == "jp") {
			currentView.SetDescriptionLabelSpacing(0);
		}
		string labelCount = marketItemPrice.ToString();
		currentView.SetBuyCountLabelText(labelCount);
	}

	protected override void OnClosed() {
		base.OnClosed();

		// Play resumes whenever the window closes, whether through buying, asking or closing.
		PlayPanel.instance.Resume();
	}
}
