/*
 * Runs the currency shop window in landscape and portrait variants. Load picks the normal or
 * no-auth view pair from the platform setting, wires their buttons, requests the store product
 * list and shows the player's balance. When products arrive, each one is added to both views, and
 * a coroutine repositions the grids, opens the window and hides the loading overlay. Pressing an
 * item starts a purchase: success credits currency and consumes the product, cancel closes, and a
 * failed purchase consumes the product and retries once consumption succeeds. The close callback
 * given to Load runs before the base close handling.
 */
using Facebook;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WindowBankController : OrientableWindowController
{
    /// <summary>
    /// Set by SetViewController to the active landscape and portrait views; every later method
    /// reads these two.
    /// </summary>
    WindowBankView viewLandscape;

    WindowBankView viewPortrait;

    [SerializeField]
    GameObject uiLandscapeNoAuth;

    [SerializeField]
    GameObject uiPortraitNoAuth;

    [SerializeField]
    GameObject uiLandscapeNormal;

    [SerializeField]
    GameObject uiPortraitNormal;

    Action onCloseCallback;

    /// <summary>
    /// Four serialized views, two per layout; only one pair is selected, though LoadCoroutine
    /// repositions all four grids.
    /// </summary>
    [SerializeField]
    WindowBankView viewLandscapeNoAuth;

    [SerializeField]
    WindowBankView viewPortraitNoAuth;

    [SerializeField]
    WindowBankView viewLandscapeNormal;

    [SerializeField]
    WindowBankView viewPortraitNormal;

    protected override void Start()
    {
        base.Start();
        // The loading overlay stays up until LoadCoroutine finishes or the close button is
        // pressed.
        WindowsManager.instance.ShowLoading();
    }

    public void Load(Action onCloseCallback)
    {
        this.onCloseCallback = onCloseCallback;
        // Must run first, because SetButtons, the product callbacks and RefreshMoneyCountLabel all
        // use the view fields it sets.
        SetViewController();
        SetButtons();
        LoadBankItems();
        RefreshMoneyCountLabel();
    }

    protected void OnCloseClick(GameObject btn, bool isPressed)
    {
        if(isPressed)
        {
            Close();
        }
        // Runs on both press and release, not only when the window closes.
        WindowsManager.instance.HideLoading();
    }

    protected void OnFreeClick(GameObject btn)
    {
        if(null != TrialpayManager.instance)
        {
            TrialpayManager.instance.OpenOfferWall();
        }
        else
        {
            Debug.LogError("TrialpayManager doesn't exist!");
        }
    }

    protected void OnBankItemClick(GameObject btn)
    {
        // Without a connection, an info window is shown and no purchase starts.
        if (!InternetHelper.Available())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
            return;
        }
        // The item's id, copied from the store product, is what the purchase is keyed on.
        var itemID = btn.GetComponent<WindowBankItemController>().id;
        Debug.Log("BANK ITEM ID: " + itemID);
        BankManager.instance.Purchase(OnProductPurchaseRequestDone, itemID);
    }

    private void SetViewController()
    {
        uiLandscapeNoAuth.SetActive(false);
        uiPortraitNoAuth.SetActive(false);
        uiLandscapeNormal.SetActive(false);
        uiPortraitNormal.SetActive(false);
        // Any platform value other than local selects the normal views, and local selects the
        // no-auth ones. All four roots are switched off first, and the chosen pair is handed to
        // the base class through uiLandscape and uiPortrait.
        if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform) != "local")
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


    }

    private void SetButtons()
    {
        UIEventListener.Get(viewLandscape.closeBtn).onPress += OnCloseClick;
        UIEventListener.Get(viewPortrait.closeBtn).onPress += OnCloseClick;

        UIEventListener.Get(viewLandscape.freeBtn).onClick += OnFreeClick;
        UIEventListener.Get(viewPortrait.freeBtn).onClick += OnFreeClick;

        // Auth panels are optional, so only views that have one get the click handler.
        if(null != viewLandscape.authPanel) UIEventListener.Get(viewLandscape.authPanel).onClick += OnAuthPanelClick;
        if (null != viewPortrait.authPanel) UIEventListener.Get(viewPortrait.authPanel).onClick += OnAuthPanelClick;
    }

    private bool IsAuth()
    {
        // Compares against the lowercase string true, so only that exact stored value counts as
        // synchronized.
        return SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == true.ToString().ToLower();
    }

    private void OnAuthPanelClick(GameObject btn)
    {
        // After authorization, the callback shows the map via ShowMap(0).
        var authorizer = new FacebookAuthorizer(btn, () => {
            GlobalSceneManager.instance.ShowMap(0);
        });
        authorizer.Authorize();
    }

    protected List<WindowBankItem> GetProductsList()
    {
        var products = new List<WindowBankItem>();
        foreach(var productIdentifier in BankLibrary.instance.identifiers)
        {
            var pack = new WindowBankItem();
            pack.id = productIdentifier;
            pack.identifier = productIdentifier;
            // Prices come from the local library, with a fixed currency suffix appended to the
            // number.
            pack.price = (BankLibrary.instance.GetByIdentifier(pack.identifier)).price + " руб.";
            pack.amount = (BankLibrary.instance.GetByIdentifier(pack.identifier)).amount;
            products.Add(pack);
        }
        return products;
    }

    protected void ProcessProductsList(List<WindowBankItem> products)
    {
        foreach(var product in products)
        {
            // Each product is added to both layouts, so either orientation shows the same list.
            UIEventListener.Get(viewLandscape.AddItem(product)).onClick += OnBankItemClick;
            UIEventListener.Get(viewPortrait.AddItem(product)).onClick += OnBankItemClick;
        }
        // LoadCoroutine opens the window after the new items are in place.
        StartCoroutine(LoadCoroutine());
    }

    private void LoadBankItems()
    {
        var ids = BankLibrary.instance.identifiers.ToArray();
        BankManager.instance.GetProducts(OnProductListRequestDone, ids);
    }

    private void RefreshMoneyCountLabel()
    {
        // Currency item 2 is the same one credited in OnPurchaseSuccesful.
        var currency = CurrencyLibrary.instance.GetItem(2);
        var amount = UserData.instance.money.GetCount(currency).ToString();
        viewLandscape.SetMoneyCountLabelText(amount);
        viewPortrait.SetMoneyCountLabelText(amount);
    }

    System.Collections.IEnumerator LoadCoroutine()
    {
        // Grids are repositioned one frame after the items are added, and Reposition and Open wait
        // one further frame.
        yield return new WaitForEndOfFrame();
        viewLandscapeNormal.itemsGrid.Reposition();
        viewPortraitNormal.itemsGrid.Reposition();
        viewLandscapeNoAuth.itemsGrid.Reposition();
        viewPortraitNoAuth.itemsGrid.Reposition();





        yield return new WaitForEndOfFrame();
        Reposition();
        Open();
        WindowsManager.instance.HideLoading();
    }

    #region products receive processing functions

    protected List<WindowBankItem> GetProductsList(List<Product> productsRaw)
    {
        var products = new List<WindowBankItem>();
        foreach (var p in productsRaw)
        {
            var pack = new WindowBankItem();
            pack.id = p.id;
            // Store product names are mapped back to library identifiers, which supply the amount
            // here and the icon in the item controller.
            pack.identifier = BankManager.instance.GetProductName(p.name);
            pack.price = p.price;
            pack.amount = (BankLibrary.instance.GetByIdentifier(pack.identifier)).amount;
            products.Add(pack);
        }
        return products;
    }

    protected void OnProductListRequestDone(BankManager.productRetrieveResults result, List<Product> products)
    {
        switch (result)
        {
            // On connection or payment errors, the window still opens, with no items added.
            case BankManager.productRetrieveResults.connection_problems:
                Debug.Log("bank_screen.network_problem_error");
                StartCoroutine(LoadCoroutine());
                break;
            case BankManager.productRetrieveResults.cant_purchase:
                Debug.Log("bank_screen.cant_make_payment_error");
                StartCoroutine(LoadCoroutine());
                break;
            case BankManager.productRetrieveResults.success:
                OnProductListRecieved(products);
                break;
        }
    }

    protected void OnProductListRecieved(List<Product> productsRaw)
    {
        Debug.Log("@@@@@ PRODUCTS RECEIVED: " + productsRaw.Count);
        var products = GetProductsList(productsRaw);
        ProcessProductsList(products);
    }

    #endregion

    #region product purchase process
    protected void OnProductPurchaseRequestDone(BankManager.productPurchaseResults purchaseResult, string productIdentifier)
    {
        switch (purchaseResult)
        {
            case BankManager.productPurchaseResults.success:
                OnPurchaseSuccesful(productIdentifier);
                break;
            case BankManager.productPurchaseResults.canceled:
                OnPurchaseCancel(null);
                break;
            case BankManager.productPurchaseResults.failed:
                // A failed purchase first consumes the product; OnProductConsumeRequestDone
                // retries the purchase when that succeeds and reports failure otherwise.
                BankManager.instance.Consume(productIdentifier, OnProductConsumeRequestDone);
                break;
        }
    }

    protected void OnProductConsumeRequestDone(BankManager.productPurchaseResults purchaseResult, string productIdentifier)
    {
        if (purchaseResult == BankManager.productPurchaseResults.success)
        {
            BankManager.instance.Purchase(this.OnProductPurchaseRequestDone, productIdentifier);
        }
        else
        {
            OnPurchaseFail(null);
        }
    }
    #endregion

    #region product purchase result processing
    protected void OnPurchaseFail(string obj)
    {
        Debug.Log("purchase failed. message: " + obj);
        Close();
    }

    protected void OnPurchaseCancel(string cancelMessage)
    {
        Debug.Log("purchase canceled. ");
        Close();
    }

    protected void OnPurchaseSuccesful(string productIdentifier)
    {
        // Both values come from the library entry. The amount is credited to currency item 2 and
        // saved before the product is consumed.
        var productID = BankLibrary.instance.GetByIdentifier(productIdentifier).id;
        var enmCount = BankLibrary.instance.GetByIdentifier(productIdentifier).amount;

        UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(2).name, enmCount);
        UserData.instance.Save();

        BankManager.instance.Consume(productIdentifier);
        Close();
    }
    #endregion

    protected override void OnClosed()
    {
        // The callback runs before base.OnClosed, the reverse of the order used by the pre-level
        // popup.
        if (onCloseCallback != null)
        {
            onCloseCallback();
        }

        base.OnClosed();
    }
}
