/*
 * Handles the part of the purchase flow shared by every platform: a subclass supplies
 * initialization, event hookup and the store call, while this class checks requests, records the
 * item being bought and reports results through the OnReceivedPurchaseResponse event. BuyItem
 * checks readiness and the item, copies its price and amount details into the _current fields for
 * analytics, then calls the subclass's Buy. Results return through
 * OnServerPurchaseValidationResponse, which OnPurchaseFailed and OnPurchaseCancelled also call
 * with a locally built response. ProductListFailed schedules another initialization five seconds
 * later, and GenerateFakeProducts fills the shop with USD prices and replays queued server
 * responses.
 */
using System;
using MideRel;
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using MideRel.Utils;
using PirateKings;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Types;
using PirateKings.InAppPurchase;
using UnityEngine;

public abstract class IAPManagerBase
{
    /// <summary>
    /// {0} receives _tryCount.
    /// </summary>
    private const string RETRY_DEBUG_TEXT = "Retrying in-app purchase initialization. Attempt count: {0}";
    private const string FAILED_INIT_DEBUG_TEXT = "Failed to initialize in app purchases.";
    /// <summary>
    /// OnPurchaseFailed looks for this text in an error message and, if found, treats the failure
    /// as a cancel.
    /// </summary>
    private const string GOOGLE_IAP_CANCEL_ERROR = "User canceled. (response: -1005:User cancelled)";
    private const int MAX_INIT_TRIES = int.MaxValue;
    private const float INIT_RETRY_INTERVAL = 5f;
    
    public event Action<InAppPurchaseResponse> OnReceivedPurchaseResponse;

    /// <summary>
    /// Sent by BuyItem for every rejected request; the same instance is passed each time.
    /// </summary>
    private readonly InAppPurchaseResponse _fakeErrorResponse = new InAppPurchaseResponse
    {
        ErrorCode = ErrorCodeType.InvalidRequest,
        PremiumItemId = string.Empty
    };
    
    /// <summary>
    /// Describe the purchase in progress: BuyItem sets them, OnServerPurchaseValidationResponse
    /// rebuilds them from a response when _currentItem is empty, and every analytics event reads
    /// them.
    /// </summary>
    protected string _currentItem;
    protected InAppType _currentType;
    protected TriggeredPremiumStoreSaleType _currentSaleType;
    /// <summary>
    /// Only feeds the retry log message; it grows by one after each delay and is not reset anywhere
    /// in this class.
    /// </summary>
    private int _tryCount;
    private string _currentPurchaseTriggerData = string.Empty;

    public readonly Dictionary<string, ShopProduct> ShopProductsDic = new Dictionary<string, ShopProduct>();
    /// <summary>
    /// Drained in arrival order by GenerateFakeProducts once it has set IsInit.
    /// </summary>
    protected readonly Queue<InAppPurchaseResponse> ServerResponseQueue = new Queue<InAppPurchaseResponse>();
    private float _currentPrice;
    private long _currentAmount;
    private string _currentInAppItemTypeAmount = string.Empty;
    private float _currentOldPrice;

    private int _currentDiscountPrecent;
    private int _currentFreeAmount;

    protected IAPManagerBase(Dictionary<string, PremiumItem> premiumItems)
    {
        // A null argument becomes an empty dictionary so later lookups don't throw.
        PremiumItems = premiumItems ?? new Dictionary<string, PremiumItem>();
    }
    
    private PurchaseTriggerType _currentPurchaseTrigger;

    protected Dictionary<string, PremiumItem> PremiumItems { get; private set; } 
    public bool IsInit { get; protected set; }

    public void Initialize()
    {
        // Events are registered first so handlers are in place before platform initialization
        // starts.
        RegisterEvents();
        PlatformInitialize();
    }

    protected IEnumerator RetryInitialize()
    {
        // Logs, waits five seconds on the coroutine, then increments the count and initializes
        // again; the first log shows attempt 0.
        Debugger.Log(String.Format(RETRY_DEBUG_TEXT, _tryCount));

        yield return new WaitForSeconds(INIT_RETRY_INTERVAL);

        _tryCount++;
        PlatformInitialize();
    }

    protected abstract void PlatformInitialize();
    protected abstract void RegisterEvents();
    protected abstract void Buy(string item);
    public abstract void ClearEventListeners();

    public void BuyItem(string itemId, InAppType type, PurchaseTriggerType purchaseTrigger, string purchaseTriggerData = "", string inAppItemTypeAmount = "")
    {
        // IsNullOrEmpty is tested before ContainsKey, which would throw on a null key. A rejection
        // raises the event with _fakeErrorResponse and leaves the _current fields unchanged; the
        // item must also be in PremiumItems below.
        if (IsInit == false || ShopManager.Instance.IsInit == false || String.IsNullOrEmpty(itemId) ||
            ShopProductsDic.ContainsKey(itemId) == false)
        {
            OnReceivedPurchaseResponse.SafeInvoke(_fakeErrorResponse);
            return;
        }

        Debugger.Log("item id: " + itemId);

        var itemI =  GetPremiumItem(itemId);

        if (itemI == null)
        {
            OnReceivedPurchaseResponse.SafeInvoke(_fakeErrorResponse);
            return;

        }
        _currentItem = itemId;
        _currentType = type;
        _currentSaleType = itemI.SaleType;
        _currentPrice = itemI.PriceTier;
        _currentAmount = itemI.Amount;
        _currentDiscountPrecent = itemI.ItemDiscountAmount;
        _currentFreeAmount = itemI.ItemAmountFree;
        _currentOldPrice = itemI.OldItemPrice;
        _currentPurchaseTrigger = purchaseTrigger;
        _currentPurchaseTriggerData = purchaseTriggerData;
        _currentInAppItemTypeAmount = inAppItemTypeAmount;

        // The popup-opened event is logged before the platform purchase begins.
        AnalyticsManager.LogInAppEvent(AnalyticsManager.ComplexEventType.InApp_Purchase_Popup_Opened, itemId, type, _currentPrice, _currentAmount, _currentPurchaseTrigger, _currentPurchaseTriggerData, string.Empty, _currentOldPrice, _currentDiscountPrecent, _currentFreeAmount, AnalyticsManager.ExtraData.Empty, inAppItemTypeAmount);
        Buy(itemId);
    }

    #region Database verification and updates

    public virtual void OnServerPurchaseValidationResponse(InAppPurchaseResponse inAppPurchaseResponse)
    {
        // A response can arrive when no purchase was started through BuyItem, so the item details
        // are rebuilt from its PremiumItemId; an unknown id is still passed to listeners, but with
        // no analytics.
        if (String.IsNullOrEmpty(_currentItem))
        {
            PremiumItem tempInAppItemType = GetPremiumItem(inAppPurchaseResponse.PremiumItemId);

            if (tempInAppItemType == null)
            {
                Debugger.Log("IAPBase: Got null item on server response & null _currentItem!!!", Debugger.LogLevelType.Error);
                OnReceivedPurchaseResponse.SafeInvoke(inAppPurchaseResponse);
                return;
            }

            _currentItem = inAppPurchaseResponse.PremiumItemId;
            _currentType = inAppPurchaseResponse.PurchaseType;

            _currentPrice = tempInAppItemType.PriceTier;
            _currentAmount = tempInAppItemType.Amount;
            _currentDiscountPrecent = tempInAppItemType.ItemDiscountAmount;
            _currentFreeAmount = tempInAppItemType.ItemAmountFree;
            _currentOldPrice = tempInAppItemType.OldItemPrice;
        }

        // Only valid responses are logged as approved. Revenue is reported only for items in the
        // shop list whose price is above zero, e.g. 4.99 is reported as "4.99" in USD.
        if (inAppPurchaseResponse.IsValid)
        {
            AnalyticsManager.LogInAppEvent(AnalyticsManager.ComplexEventType.InApp_Purchase_Approved, _currentItem, _currentType, _currentPrice, _currentAmount, _currentPurchaseTrigger, _currentPurchaseTriggerData, string.Empty, _currentOldPrice, _currentDiscountPrecent, _currentFreeAmount, AnalyticsManager.ExtraData.Empty, _currentInAppItemTypeAmount);

            if (ShopProductsDic.ContainsKey(_currentItem))
            {
                ShopProduct shopProduct = ShopProductsDic[_currentItem];
                var userTrackingManager = JellyServiceLocator.UserTrackingManager;

                if (_currentPrice > 0)
                {
                    userTrackingManager.ReportInAppPurchase(_currentPrice.ToString(), "USD");
                    Debugger.Log("ReportInAppPurchase - price tier: " + _currentPrice);
                }
                else
                {
                    Debugger.Log("price tier is 0 or less", Debugger.LogLevelType.Error);
                }
            }

        }

        // Listeners receive every response that reaches this point, valid or not.
        OnReceivedPurchaseResponse.SafeInvoke(inAppPurchaseResponse);
    }

    private PremiumItem GetPremiumItem(string id)
    {
        // A missing id yields null instead of a KeyNotFoundException.
        return PremiumItems.ContainsKey(id) == false ? null : PremiumItems[id];
    }

    #endregion

    #region Default Implementation

    public void ProductListFailed(string error)
    {
        Debugger.Log(String.Format("Failed to get products: {0}", error), Debugger.LogLevelType.Error);
        // The coroutine runs on a helper GameObject, since this plain class cannot start one
        // itself.
        JBMonoHelper.HelperGameObject.StartCoroutine(RetryInitialize());
    }

    public void GenerateFakeProducts()
    {
        try
        {
            // Fallback prices start at 0.99 and rise by 1 for each key in enumeration order (0.99,
            // 1.99, 2.99, ...), but an id with a size marker gets the fixed price from
            // GuessFakeItemPrice instead.
            var guessPrice = 0.99f;
            // go over the premiumitems on memory and add them to shop as ShopProduct values
            List<string> itemKeys = new List<string>(PremiumItems.Keys);
            foreach (string key in itemKeys)
            {
                string price = guessPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ShopProductsDic[key] = CreateFakeShopProduct(key, price);
                guessPrice += 1;
            }
        }
        catch
        {
            Debugger.Log("Fake CreateFakeShopProducts initialization failed", Debugger.LogLevelType.Error);
        }


        // Out-of-cash items get their own 0.99, 1.99, ... sequence with no size lookup,
        // overwriting any entry with the same id from the first loop; a missing login response or
        // package ends in the catch.
        try
        {
            // add OutOfCashPremiumPackage to the shop
            List<PremiumItem> OutOfCashItems = LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage.Items;
            float guessPriceOutOfCash = 0.99f;
            foreach (var outOfCashItem in OutOfCashItems)
            {
                string price = guessPriceOutOfCash.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ShopProductsDic[outOfCashItem.ID] = new ShopProduct(outOfCashItem.ID, price, "USD");
                guessPriceOutOfCash += 1;
            }
        }
        catch
        {
            Debugger.Log("Fake OutOfCashPremiumPackage initialization failed", Debugger.LogLevelType.Error);
        }

        // Set even when either loop failed, so queued responses are then replayed in the order
        // they arrived.
        IsInit = true;
        while (ServerResponseQueue.Count > 0)
        {
            OnServerPurchaseValidationResponse(ServerResponseQueue.Dequeue());
        }
    }

    private ShopProduct CreateFakeShopProduct(string itemId, string fallbackPrice)
    {
        string fakePrice = GuessFakeItemPrice(itemId, fallbackPrice);
        return new ShopProduct(itemId, fakePrice, "USD");
    }

    private string GuessFakeItemPrice(string itemId, string defaultPrice)
    {
        // The checks run in order and the first match wins; the markers don't overlap, e.g.
        // "A_XL_B" contains neither "_L_" nor "_XXL_" and gets "7.99".
        if (itemId.Contains("_S_")) { return "0.99"; }
        if (itemId.Contains("_M_")) { return "1.99"; }
        if (itemId.Contains("_L_")) { return "4.99"; }
        if (itemId.Contains("_XL_")) { return "7.99"; }
        if (itemId.Contains("_XXL_")) { return "9.99"; }
        return defaultPrice;
    }

    /// <summary>
    /// The integer is ignored; the call forwards to the single-argument overload.
    /// </summary>
    protected void OnPurchaseFailed(string error, int unused)
    {
        OnPurchaseFailed(error);
    }

    protected void OnPurchaseFailed(string error)
    {
        // A message containing the cancel text skips the fail analytics and is logged as a cancel
        // instead.
        if (error.Contains(GOOGLE_IAP_CANCEL_ERROR))
        {
            OnPurchaseCancelled(error);
            return;
        }

        AnalyticsManager.LogInAppEvent(AnalyticsManager.ComplexEventType.InApp_Purchase_Fail, _currentItem, _currentType, _currentPrice, _currentAmount, _currentPurchaseTrigger, _currentPurchaseTriggerData, error, _currentOldPrice, _currentDiscountPrecent, _currentFreeAmount, AnalyticsManager.ExtraData.Empty, _currentInAppItemTypeAmount);
        // A new InvalidRequest response goes through the validation handler so listeners learn of
        // the failure the same way they learn of a server reply.
        OnServerPurchaseValidationResponse(new InAppPurchaseResponse { ErrorCode = ErrorCodeType.InvalidRequest });
    }

    protected void OnPurchaseCancelled(string message)
    {
        AnalyticsManager.LogInAppEvent(AnalyticsManager.ComplexEventType.InApp_Purchase_Canceled, _currentItem, _currentType, _currentPrice, _currentAmount, _currentPurchaseTrigger, _currentPurchaseTriggerData, message, _currentOldPrice, _currentDiscountPrecent, _currentFreeAmount, AnalyticsManager.ExtraData.Empty, _currentInAppItemTypeAmount);
        // Listeners get a PurchaseCancelled response built here, after the cancel analytics event.
        OnServerPurchaseValidationResponse(new InAppPurchaseResponse { ErrorCode = ErrorCodeType.PurchaseCancelled });
    }
    #endregion
}


/// <summary>
/// Holds an id, a display price string and a currency code in public fields that can be changed
/// after construction.
/// </summary>
public class ShopProduct
{
    public string ID;
    public string FormattedPrice;
    public string CurrencyCode;

    public ShopProduct(string id, string formattedPrice, string currencyCode)
    {
        ID = id;
        FormattedPrice = formattedPrice;
        CurrencyCode = currencyCode;
    }
}
