/*
 * Offers a boost two ways: buy it with in-game money, or, when the user is synchronized, request
 * it from a friend through Facebook. Load picks the authorized or unauthorized landscape and
 * portrait layouts, hooks their buttons, sets up the ask panel if authorized, and fills both
 * layouts with the boost's icon, description, price and count. Buying either spends money and
 * applies the market drops, or sends the user to the bank. Asking sends a Facebook app request,
 * and a successful response grants one boost and marks the level's boost as asked. Closing resumes
 * the play panel.
 */
using UnityEngine;
using Facebook;
using Newtonsoft.Json.Linq;
using System;

public class AskBoostWindowController : OrientableWindowController
{
    #region View's
    [SerializeField]
    protected GameObject uiLandscapeNoAuth;
    [SerializeField]
    protected GameObject uiPortraitNoAuth;
    [SerializeField]
    protected GameObject uiLandscapeNormal;
    [SerializeField]
    protected GameObject uiPortraitNormal;

    [SerializeField]
    protected AskBoostWindowView viewLandscape;
    [SerializeField]
    protected AskBoostWindowView viewPortrait;
    #endregion

    private BoostLibItem boostLib;
	private MarketLibItem marketLib;

	static Action ld;

	protected override void Start()
	{
		base.Start();
		Open();
	}

	/// <summary>
	/// Call this before the views are used. InitViews replaces viewLandscape and viewPortrait with
	/// the pair for the current auth state, so SetButtons and LoadBoostInfo then act on that chosen
	/// pair.
	/// </summary>
	public void Load(int boostID)
	{
        InitViews();
        SetButtons();

        if (IsAuth())
        {
            TryShowAskContent();
        }
        LoadBoostInfo(boostID);
	}

    void LoadBoostInfo(int boostID)
    {
        // boostLib and marketLib are kept for the buy and request handlers. The price and count
        // text come from the market item looked up again by the boost's own id.
        boostLib = BoostLibrary.instance.GetItem(boostID);
        marketLib = MarketLibrary.instance.GetItemByBoost(boostID);
        MarketLibItem boostMarketLib = MarketLibrary.instance.GetItemByBoost(boostLib.id);
        string boostPrice = boostMarketLib.price.count.ToString();
        string boostCountText = ConcatBuyText(boostMarketLib);

        viewLandscape.LoadBoostInfo(boostLib, boostPrice, boostCountText);
        viewPortrait.LoadBoostInfo(boostLib, boostPrice, boostCountText);
    }

    /// <summary>
    /// Points the base class's uiLandscape and uiPortrait at the layout pair for the current auth
    /// state, then deactivates all four layouts. None of them is re-enabled in this class.
    /// </summary>
    void InitViews()
    {
        AskBoostWindowView viewLandscapeNoAuth = uiLandscapeNoAuth.GetComponent<AskBoostWindowView>();
        AskBoostWindowView viewPortraitNoAuth = uiPortraitNoAuth.GetComponent<AskBoostWindowView>();
        AskBoostWindowView viewLandscapeNormal = uiLandscapeNormal.GetComponent<AskBoostWindowView>();
        AskBoostWindowView viewPortraitNormal = uiPortraitNormal.GetComponent<AskBoostWindowView>();

        if (IsAuth())
        {
            viewLandscape = viewLandscapeNormal;
            viewPortrait = viewPortraitNormal;
            uiLandscape = uiLandscapeNormal;
            uiPortrait = uiPortraitNormal;
        }
        else
        {
            viewLandscape = viewLandscapeNoAuth;
            viewPortrait = viewPortraitNoAuth;
            uiLandscape = uiLandscapeNoAuth;
            uiPortrait = uiPortraitNoAuth;
        }

        uiLandscapeNoAuth.SetActive(false);
        uiPortraitNoAuth.SetActive(false);
        uiLandscapeNormal.SetActive(false);
        uiPortraitNormal.SetActive(false);
    }

    /// <summary>
    /// Both orientations get the same handlers, so either layout drives the same window state.
    /// Close reacts on press; buy and ask react on click.
    /// </summary>
    void SetButtons()
    {
        UIEventListener.Get(viewLandscape.CloseBtn).onPress                  += OnCloseClick;
        UIEventListener.Get(viewLandscape.BuyBtn).onClick +=   OnBuyClick;
        UIEventListener.Get(viewLandscape.AskBtn).onClick +=   OnAskClick;

        UIEventListener.Get(viewPortrait.CloseBtn).onPress += OnCloseClick;
        UIEventListener.Get(viewPortrait.BuyBtn).onClick += OnBuyClick;
        UIEventListener.Get(viewPortrait.AskBtn).onClick += OnAskClick;
    }

    bool IsAuth()
    {
        // The user counts as authorized only when the setting's string is exactly "true"; any
        // other string counts as not authorized.
        return SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true";
    }

    void TryShowAskContent()
    {
        // The ask content starts hidden. SetupAskPanel shows it only when the boost has not been
        // asked yet and the level holds a friend to ask.
        viewLandscape.AskContent.SetActive(false);
        viewPortrait.AskContent.SetActive(false);

        if (LevelScene.levelData.boostAsked)
        {
            viewLandscape.CentrizeBuyContent();
            viewPortrait.CentrizeBuyContent();
        }
        else
        {
            SetupAskPanel(LevelScene.levelData.friendForBoost);
        }
    } 

    void SetupAskPanel(BaseFriendData friend)
    {
        // A null friend falls back to the centred buy-only layout.
        if (friend == null)
        {
            viewLandscape.CentrizeBuyContent();
            viewPortrait.CentrizeBuyContent();
            return;
        }

        // The name is the first and last name joined by one space. The font change and the symbol
        // check run only after the text has been set.
        viewLandscape.FriendName.text = friend.firstName + " " + friend.lastName;
        viewPortrait.FriendName.text = friend.firstName + " " + friend.lastName;
        
        viewLandscape.SetupFriendNameLabel();
        viewPortrait.SetupFriendNameLabel();
        
        viewLandscape.TurnOnAvatar(friend.avatarUrl);
        viewPortrait.TurnOnAvatar(friend.avatarUrl);

        viewLandscape.AskContent.SetActive(true);
        viewPortrait.AskContent.SetActive(true);
    } 

    /// <summary>
    /// Puts the boost count after the first space-separated word of the localized label and keeps
    /// only the second word. For example, "Buy boosts" with count 3 gives "Buy 3 boosts", while
    /// "Buy" alone gives "Buy 3 " with a trailing space. The market drops must hold at least one
    /// boost item.
    /// </summary>
    string ConcatBuyText(MarketLibItem market)
    {
        string buyText = LocaleManager.instance.GetItem("ask-boosts-in-level-buy-label");
        string boostCount = market.drops.GetBoostItems()[0].count.ToString();

        string [] buyTextArray = buyText.Split(new string[] { " " }, System.StringSplitOptions.None);
        string nonBoostCountBuyText = buyTextArray[0] + " " + boostCount + " " + (buyTextArray.Length > 1 ? buyTextArray[1] : string.Empty);

        return nonBoostCountBuyText;
    }

    void OnBuyClick(GameObject btn)
    {
        // Not enough money: when offline, an error info window is shown and this window stays
        // open; when online, this window closes and the bank opens. Enough money: the price is
        // subtracted and the drops applied before the window closes.
        if (!UserData.instance.money.TestCovers(marketLib.price))
        {
            if (!InternetHelper.Available())
            {
                WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
            }
            else
            {
                Close(false);
                WindowsManager.instance.ShowBank();
            }
        }
        else
        {
            UserData.instance.money.SubtractMoney(marketLib.price);
            UserData.instance.ApplyDrops(marketLib.drops);
            Close(false);
        }
    }

    void OnAskClick(GameObject btn)
    {
        if (IsAuth())
        {
            // Relies on LevelScene.levelData.friendForBoost being non-null, since its social ID is
            // the only recipient of the request.
            FB.AppRequest(LocaleManager.instance.GetItem("come-play"), new[] { LevelScene.levelData.friendForBoost.soicalID }, null, null, null, string.Empty, string.Empty, OnRequestDone);
        }
        else
        {
            // An unauthorized user is sent through Facebook authorization, and its callback shows
            // the map.
            FacebookAuthorizer auth = new FacebookAuthorizer(btn, () => GlobalSceneManager.instance.ShowMap());
            auth.Authorize();
        }
    }

    void OnRequestDone(FBResult result)
    {
        string resultsString = result.Text;
        // An empty response text does nothing and leaves the window open.
        if (string.IsNullOrEmpty(resultsString))
            return;
        JToken results = JToken.Parse(resultsString);
        // Only a response with a request field counts as sent. The code sets boostAsked and clears
        // the friend, so a later Load shows the centred buy layout. It then grants one boost,
        // calls onBoostAsk and closes the window.
        if (results["request"] != null)
        {
            LevelScene.levelData.boostAsked = true;
            LevelScene.levelData.friendForBoost = null;

            UserData.instance.AddBoost(boostLib.id, 1);

            LevelScene.levelData.onBoostAsk();

            Close(false);
        }
    }

    void OnCloseClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            Close(false);
        }
    }

    /// <summary>
    /// Resumes the play panel once the window has closed, whichever button closed it.
    /// </summary>
    protected override void OnClosed()
    {
        base.OnClosed();

        PlayPanel.instance.Resume();
    }
}
