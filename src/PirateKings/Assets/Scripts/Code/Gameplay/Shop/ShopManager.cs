/*
 * Builds the catalogue of purchasable premium items from the login response and promo data, then
 * hands it to a platform-specific IAP manager and relays purchase results back to the game.
 * Initialize must run before price lookups, purchases or out-of-cash popups, because those read
 * _iapManager without a null check. A purchase locks input and shows a loading icon and dark
 * background. The IAP manager's response event undoes these and passes the result to one stored
 * callback or, if none is stored, to GUIManager. CheckPurchaseResponse inspects other server
 * responses and, on a cash shortfall, offers the smallest out-of-cash package that covers the
 * missing amount.
 */
using UnityEngine;
using System;
using MideRel.Utils;
using PirateKings.Web_Service.ServerObjects;
using MideRel;
using PirateKings.Facebook.Responses.DataTypes;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Framework.Services;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.InAppPurchase;
using PirateKings.GUI.Darkbackground;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Assets.Scripts.Framework.DataTypes.Store;

public class ShopManager : JellySingleton<ShopManager, ShopManager>
{
    private const string FB_CURR_HEADER = "currency";
    private const string FB_CURR_MULT_ID = "usd_exchange_inverse";
    private const string FB_CURR_CODE_ID = "user_currency";
    private bool _isInit;
    private IAPManagerBase _iapManager;
    /// <summary>
    /// Holds at most one pending purchase callback; a second BuyItem before the response arrives
    /// replaces the first caller's callback.
    /// </summary>
    private Action<InAppPurchaseResponse> _currentCallback;
    private PirateKings.Input.InputLockObject _inputLock;

    private float _currencyMultiplier = 1;
    /// <summary>
    /// Returned by GetCurrencyCode when no store product exists for the requested ID.
    /// </summary>
    private string _currencyCode = "USD";

    public bool CurrencyInitialized { get; private set; }
    public ShopProduct OutOfCashProduct { get; private set; }
    public long OutOfCashAmount { get; private set; }
    public Dictionary<string, PremiumItem> PremiumItems { get; private set; }
    public Dictionary<string, ShopProduct> ShopProductsDic { get { return _iapManager.ShopProductsDic; } }
	/// <summary>
	/// True only when this manager and the IAP manager have both finished setup. _isInit alone
	/// turns true at the start of Initialize, before the IAP manager is ready.
	/// </summary>
	public bool IsInit { get { return _isInit && _iapManager != null && _iapManager.IsInit; } }

	public void Initialize()
    {
		// Repeat calls return here, so the catalogue and IAP manager are created only once.
		if( _isInit )
			return;
        _isInit = true;
        CurrencyInitialized = false;

		CreatePremiumItems ();

        // WebGL builds use Facebook payments; every other platform gets the Android manager. Both
        // receive the same PremiumItems dictionary built just above.
        _iapManager = Application.platform == RuntimePlatform.WebGLPlayer ? (IAPManagerBase)new FacebookIAPManager(PremiumItems) : new AndroidIAPManager (PremiumItems);
		_iapManager.Initialize ();

        // All purchase results, whether they succeed or fail, arrive through this event.
        // OnServerPurchaseValidationResponse is where the UI is restored.
        _iapManager.OnReceivedPurchaseResponse += OnServerPurchaseValidationResponse;
	}

    /// <summary>
    /// The order of calls matters: the first item added for an ID wins and later duplicates are
    /// skipped. For example, an ID listed in both the spin store and spin upsale packages keeps the
    /// object from the spin store. LoginResponse must already be set, since it is dereferenced
    /// without a check.
    /// </summary>
    private void CreatePremiumItems()
    {
        var loginResponse = LoginResponseContainer.LoginResponse;

        PremiumItems = new Dictionary<string, PremiumItem>();
        CheckAndAddPremiumItems(loginResponse.CashStorePremiumPackage, InAppType.Cash);
        CheckAndAddPremiumItems(loginResponse.SpinStorePremiumPackage, InAppType.Spins);
        CheckAndAddPremiumItems(loginResponse.OutOfCashPremiumPackage, InAppType.Cash);
        CheckAndAddPremiumItems(loginResponse.OutOfSpinsPremiumPackage, InAppType.Spins);
        CheckAndAddPremiumItems(loginResponse.SlotTokensPremiumPackage, InAppType.SlotSpins);
        CheckAndAddPremiumItems(loginResponse.PowerupsPremiumPackage, InAppType.Powerup);
        CheckAndAddPremiumItems(loginResponse.CashUpsalePremiumPackage, InAppType.Cash);
        CheckAndAddPremiumItems(loginResponse.SpinUpsalePremiumPackage, InAppType.Spins);
        AddSpecialOfferBundleItem(loginResponse.SpecialOfferPremiumPackage);
        // The promo service and each of its two popup sources are optional; a missing one simply
        // adds no bundle.
        var promoService = JellyServiceLocator.PromoService;
        if (promoService != null)
        {
            if (promoService.SourceDataPopupA != null)
            {
                AddPromoPopupBundleItem(promoService.SourceDataPopupA.PromoPopupBundleOffer);
            }
            if (promoService.SourceDataPopupB != null)
            {
                AddPromoPopupBundleItem(promoService.SourceDataPopupB.PromoPopupBundleOffer);
            }
        }

        // Triggered sale items are added last, so they only appear when their ID was not already
        // in the catalogue.
        AddTriggeredPremiumItem(loginResponse.StoreNonPurchaseItem);
        AddTriggeredPremiumItem(loginResponse.NativeNonPurchaseItem);
    }

    private void AddTriggeredPremiumItem(TriggeredSalePremiumItem salePremiumItem)
    {
        if (salePremiumItem == null || salePremiumItem.PremiumItem == null)
            return;

        // The sale's type is written onto the item before the duplicate check, so the item object
        // is changed even when it is not added.
        salePremiumItem.PremiumItem.Type = salePremiumItem.Type;
        if (!PremiumItems.ContainsKey(salePremiumItem.PremiumItem.ID))
            PremiumItems.Add(salePremiumItem.PremiumItem.ID, salePremiumItem.PremiumItem);
    }

    private void InitializeCurrencyCallback(FacebookCurrency result)
    {
        if (result == null)
        {
            Debugger.Log("Facebook currency result is null", Debugger.LogLevelType.Log);
            return;
        }

        _currencyCode = result.UserCurrency;
        _currencyMultiplier = result.UsdExchangeInverse;
        Debugger.Log(string.Format("ShopManager: Currency multiplier: {0} code: {1}", _currencyMultiplier, _currencyCode), Debugger.LogLevelType.Log);
        CurrencyInitialized = true;
    }

    /// <summary>
    /// Creates a placeholder item with Amount 0, typed SpecialBundle, priced by the package's tier.
    /// An existing entry with the same ID is left unchanged.
    /// </summary>
    private void AddPromoPopupBundleItem(PromoPopupBundlePremiumPackage promoPopupBundlePackage)
    {
        if (promoPopupBundlePackage == null || !promoPopupBundlePackage.IsValid)
            return;

        if (!PremiumItems.ContainsKey(promoPopupBundlePackage.PremiumItemID))
        {
            var item = new PremiumItem
            {
                Amount = 0,
                ID = promoPopupBundlePackage.PremiumItemID,
                Type = InAppType.SpecialBundle,
                PriceTier = promoPopupBundlePackage.PriceTier
            };

            PremiumItems.Add(promoPopupBundlePackage.PremiumItemID, item);
        }
    }

    /// <summary>
    /// Same as the promo bundle, but typed SpecialOfferBundle. Invalid or null packages add
    /// nothing.
    /// </summary>
    private void AddSpecialOfferBundleItem(SpecialOfferPremiumPackage specialOfferBundleData)
    {
        if (specialOfferBundleData == null || !specialOfferBundleData.IsValid)
            return;

        if (!PremiumItems.ContainsKey(specialOfferBundleData.PremiumItemID))
        {
            var item = new PremiumItem
            {
                Amount = 0,
                ID = specialOfferBundleData.PremiumItemID,
                Type = InAppType.SpecialOfferBundle,
                PriceTier = specialOfferBundleData.PriceTier
            };

            PremiumItems.Add(specialOfferBundleData.PremiumItemID, item);
        }
    }

    /// <summary>
    /// Stamps each login-response item with the given type and stores that same object, so the type
    /// change is visible wherever the package's list is read. Null entries and already-known IDs
    /// are skipped.
    /// </summary>
    private void CheckAndAddPremiumItems(ClientPremiumPackage clientPremiumPackage, InAppType inAppType)
    {
        if (clientPremiumPackage == null || clientPremiumPackage.Items.IsNullOrEmpty())
        {
            return;
        }

        foreach (var item in clientPremiumPackage.Items)
        {
            if (item == null || PremiumItems.ContainsKey(item.ID))
            {
                continue;
            }

            item.Type = inAppType;
            if (!PremiumItems.ContainsKey(item.ID))
            {
                PremiumItems.Add(item.ID, item);
            }
        }
    }

    public string GetFormattedPrice(string itemId)
    {
        // Returns the literal "Error" instead of a price when the store has no product for this
        // ID.
        if (!_iapManager.ShopProductsDic.ContainsKey(itemId))
            return "Error";

        var price = _iapManager.ShopProductsDic[itemId].FormattedPrice;
        return price;
    }

    public string GetCurrencyCode(string itemId)
    {
        if (!_iapManager.ShopProductsDic.ContainsKey(itemId))
            return _currencyCode;
        
        return _iapManager.ShopProductsDic[itemId].CurrencyCode;
    }
     
    /// <summary>
    /// The GameObject's name is used as the owner of the input lock. The lock is released in
    /// OnServerPurchaseValidationResponse.
    /// </summary>
    public void BuyItem(string item, InAppType type, PurchaseTriggerType purchaseTrigger, string purchaseTriggerData, Action<InAppPurchaseResponse> callback = null, bool lockInput = true, string inAppItemTypeAmount = "")
    {
        Debugger.Log(String.Format("Buying item {0} of type {1}", item, type), Debugger.LogLevelType.Log);

        if(lockInput)
            _inputLock = JellyServiceLocator.InputManager.LockInput(new PirateKings.Input.InputLockRequest(PirateKings.Input.InputMode.None, name, "Buy item",false));
        
        LoadingIcon.Instance.Show();

        // The background change runs as a coroutine on a shared helper object, not on this
        // component.
        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground,false));
        _currentCallback = callback;
        _iapManager.BuyItem(item, type,purchaseTrigger,purchaseTriggerData, inAppItemTypeAmount);
    }

    /// <summary>
    /// The loading icon, background and input lock are cleared first, whatever the outcome. A null
    /// or invalid response is only logged and is still passed on, so receivers must handle null.
    /// </summary>
    private void OnServerPurchaseValidationResponse(InAppPurchaseResponse inAppPurchaseResponse)
    {
        LoadingIcon.Instance.Hide();
        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None,false));

        if (JellyServiceLocator.InputManager != null)
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);

        if (inAppPurchaseResponse == null)
        {
            Debugger.Log("OnServerPurchaseValidationResponse: Received null response.", Debugger.LogLevelType.Error);
        }
        else if (!inAppPurchaseResponse.IsValid)
        {
            Debugger.Log("IAP invalid response from server: "+ inAppPurchaseResponse.Result, Debugger.LogLevelType.Log);
        }

        if (_currentCallback != null)
        {
            // The callback is cleared after it runs, so it fires once. The next purchase without a
            // callback falls through to GUIManager.
            _currentCallback(inAppPurchaseResponse);
            _currentCallback = null;
        }
        else
        {
            GUIManager.Instance.OnPurchaseResponse(inAppPurchaseResponse);
        }
    }

    /// <summary>
    /// Returns true only for a non-null, connected, valid response. NotEnoughCash is checked before
    /// IsValid, so that error always leads to the cash sound, a cash display refresh from the
    /// server state, and a popup.
    /// </summary>
    public bool CheckPurchaseResponse(BaseServerResponse response, long cashNeeded, PopupTrigger trigger)
    {
        if (response == null || response.IsConnectionFailure)
        {
            JellyServiceLocator.StrangePopupManager.ShowTextMessage(PirateKingStrings.SimpleTextPopup.ConnectionFailure, false, 2f);
            return false;
        }

        if (response.ErrorCode == ErrorCodeType.NotEnoughCash)
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.NotEnoughCash, false);
            if (response.PlayerState != null)
            {
                GUIManager.Instance.TopMenuCash.UpdateCash(response.PlayerState.Cash, false);
            }

            // A theft news item takes priority over the generic out-of-cash offer.
            var theft = GetTheftNews(response);
            if (theft == null)
                ShowOutOfCashPopup(cashNeeded, trigger);
            else
                ShowOutOfCashTheftPopup(theft);

            return false;
        }
        else if (!response.IsValid)
        {
            Debugger.Log("Purchase response failed; invalid server response.", Debugger.LogLevelType.Error);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the first news item of type Steal, or null if there is none.
    /// </summary>
    private NewsItem GetTheftNews(BaseServerResponse response)
    {
        if (response == null || response.News == null)
            return null;

        foreach (var news in response.News)
        {
            if (news.Type == NewsType.Steal)
                return news;
        }

        return null;
    }

    private void ShowOutOfCashTheftPopup(NewsItem theft)
    {
        GUIManager.Instance.ShowOutOfCashTheft(theft);
    }

    private void ShowOutOfCashPopup(long missingCash, PopupTrigger trigger)
    {
        var outOfCashPremiumPackage = LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage;
        if (!_iapManager.IsInit || outOfCashPremiumPackage == null || outOfCashPremiumPackage.Items.IsNullOrEmpty())
        {
            ShowSimpleError();
            return;
        }

        var items = outOfCashPremiumPackage.Items;
        // Sorts the login response's own list in place, from the smallest Amount to the largest.
        items.Sort(new PremuimItemComparer());

        // Falls back to the largest package when none covers the shortfall. With amounts 1000,
        // 5000 and 20000, a shortfall of 3000 picks 5000, and a shortfall of 50000 picks 20000.
        int lastItemIndex = items.Count - 1;
        var minimalNeededPackage = items[lastItemIndex];
        foreach (var missingPackage in items)
        {
            if (IsMatchingPackageForMissingCashAmount(missingCash, missingPackage))
            {
                minimalNeededPackage = missingPackage;
                break;
            }
        }

        // The chosen package still needs a matching store product. Without one, the simple error
        // is shown instead of the offer.
        if (_iapManager.ShopProductsDic.ContainsKey(minimalNeededPackage.ID))
        {
            OutOfCashAmount = minimalNeededPackage.Amount;
            OutOfCashProduct = _iapManager.ShopProductsDic[minimalNeededPackage.ID];
            GUIManager.Instance.ShowOutOfCash(trigger);
        }
        else
        {
            ShowSimpleError();
        }
    }

    /// <summary>
    /// Shows the combined not-enough-cash and IAP-not-working message as a coroutine on this
    /// component.
    /// </summary>
    private void ShowSimpleError()
    {
        StartCoroutine(GUIManager.Instance.SimpleTextPopup.Show( SimpleTextPopup.MessageTextType.NotEnoughCashAndIAPNotWorking, false, 3 ));
    }

    private bool IsMatchingPackageForMissingCashAmount(long missingCash, PremiumItem premiumItem)
    {
       // A package whose Amount exactly equals the shortfall counts as enough.
       return missingCash <= premiumItem.Amount;
    }

    /// <summary>
    /// Left empty; all setup is done by Initialize.
    /// </summary>
    public override void Init(){}

    protected override void OnDestroy()
    {
        // The Unity object checks guard against a destroyed component. Without an IAP manager
        // there are no listeners to remove.
        if (!this || !gameObject || _iapManager == null)
            return;

        _iapManager.ClearEventListeners();
    }

    /// <summary>
    /// Orders items by ascending Amount. Equal amounts compare as 0, so List.Sort may return ties
    /// in any order.
    /// </summary>
    private class PremuimItemComparer : IComparer<PremiumItem>
    {
        public int Compare(PremiumItem x, PremiumItem y)
        {
            if (x.Amount > y.Amount)
            {
                return 1;
            }

            return x.Amount < y.Amount ? -1 : 0;
        }
    }
}
