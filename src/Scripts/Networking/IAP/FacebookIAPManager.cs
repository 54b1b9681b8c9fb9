/*
 * Runs in-app purchases through the Facebook web payment dialog, with the game server opening and
 * confirming each one. Buy asks the server to register the purchase. Its callback builds the item
 * URL and opens the dialog with the purchase id the server returned. The dialog's raw JSON result
 * is read for a status or an error code: completed or initiated payments are confirmed by asking
 * the server for the purchase status, and the answer goes to the base class's validation handler.
 * Failures and cancels pass through PurchaseFailCallback into the base class's fail or cancel
 * paths. _currentItemId and _currentRequestId carry the single purchase in progress between these
 * callbacks.
 */
using System;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using MideRel.Facebook;
using MideRel.Facebook.DataTypes.SdkCallResults;
using Newtonsoft.Json.Linq;
using PirateKings.InAppPurchase;
using RSG;
using UnityEngine;

public class FacebookIAPManager : IAPManagerBase 
{
    /// <summary>
    /// Values of the "status" field in the dialog's raw response; of these, only completed and
    /// initiated are matched in PurchaseSuccessCallback.
    /// </summary>
    public const string FBJS_STATUS_COMPLETED = "completed";
    public const string FBJS_STATUS_FAILED = "failed";
    public const string FBJS_STATUS_INITIATED = "initiated";
    public const string FBJS_STATUS_CONNECTED = "connected";
    
    /// <summary>
    /// Set in Buy and read by the later callbacks, so a new Buy before the previous one finishes
    /// replaces both values.
    /// </summary>
    private string _currentItemId;
    private string _currentRequestId;

    /// <summary>
    /// Format string whose {0} receives the item id in OnFacebookPurchaseInitCallback.
    /// </summary>
    private string ITEM_UNFORMATTED_URL
    {
        get { return JellyServiceLocator.GameConfig.FacebookItemUrl; }
    }

    public FacebookIAPManager(Dictionary<string, PremiumItem> premiumItems)
        : base(premiumItems)
    {
    }

    protected override void PlatformInitialize()
    {
        // Ready only while the player is logged in to Facebook; the product list is filled either
        // way.
        IsInit = JellyServiceLocator.PirateKingsFacebook.IsLoggedIn;
        PopulateProductList();
    }

    private void PopulateProductList()
    {
        foreach (var item in PremiumItems.Values)
        {
            // The display price comes from the item's price tier, e.g. tier 5 gives "5.00" in USD;
            // an entry with the same id is overwritten.
            ShopProductsDic[item.ID] = new ShopProduct(item.ID, String.Format("{0}.00", item.PriceTier), "USD");
        }
    }

    protected override void RegisterEvents()
    {
    }

    protected override void Buy(string itemId)
    {
        // Stored before the server call because the init callback needs it to build the item URL.
        _currentItemId = itemId;
        CkmClient.InitFacebookPurchase(itemId, OnFacebookPurchaseInitCallback);
    }

    private void OnFacebookPurchaseInitCallback(FacebookPrePurchaseResponse facebookPrePurchaseResponse)
    {
        // A valid server reply supplies the request id that the dialog and the later status checks
        // use; an invalid one ends as a failure with the server's error code as the message.
        if(facebookPrePurchaseResponse.IsValid)
        {
            _currentRequestId = facebookPrePurchaseResponse.PurchaseID;
            var url = String.Format(ITEM_UNFORMATTED_URL, _currentItemId);
            JellyServiceLocator.PirateKingsFacebook.BuyWebProduct(url, _currentRequestId, PurchaseSuccessCallback, PurchaseFailCallback);
        }
        else
        {
            PurchaseFailCallback(FacebookSdkCallFailReason.FailToPurchaseItem, facebookPrePurchaseResponse.ErrorCode.ToString());
        }
    }

    private void PurchaseSuccessCallback(FacebookSdkPayApiCallResult result)
    {
        
        // An SDK error goes straight to failure; otherwise the raw JSON decides the outcome.
        if (result.Error != null)
        {
            PurchaseFailCallback(FacebookSdkCallFailReason.FailToPurchaseItem, result.Error);
        }
        else
        {
            // Completed and initiated both start a server status check with the flag true, and
            // initiated also shows the payment-initiated message; any other status falls through
            // to error-code handling.
            var purchaseStatus = ExtractPurchaseStatus(result.RawResult);
            
            if(!string.IsNullOrEmpty(purchaseStatus))
            {
                switch (purchaseStatus)
                {
                    case FBJS_STATUS_COMPLETED:
                        CkmClient.GetFacebookPurchaseStatus(_currentRequestId, true, OnFacebookPurchaseCallback);
                        return;
                    case FBJS_STATUS_INITIATED:
                        CkmClient.GetFacebookPurchaseStatus(_currentRequestId, true, OnFacebookPurchaseCallback);
                        GUIManager.Instance.ShowPaymentInitiatedMessage();
                        return;
                }
            }

            // With an error code, one specific code is routed to the cancel path and every other
            // code to failure; without one, the SDK's Canceled flag picks cancel, and anything
            // else is reported as unrecognized.
            var errorCode = ExtractErrorCode(result.RawResult);
            if(!string.IsNullOrEmpty(errorCode))
            {
                if(errorCode.Equals("1383010"))
                {
                    PurchaseFailCallback(FacebookSdkCallFailReason.UserCanceledPurchase, "User cancelled out of payment flow");
                }
                else
                {
                    PurchaseFailCallback(FacebookSdkCallFailReason.FailToPurchaseItem, "FB purchase error code = " + errorCode);
                }
            }
            else if (result.Canceled)
            {
                PurchaseFailCallback(FacebookSdkCallFailReason.UserCanceledPurchase, "User cancelled out of payment flow");
            }
            else
            {
                PurchaseFailCallback(FacebookSdkCallFailReason.FailToPurchaseItem, "Unrecognized Error");
            }
        }
    }

    /// <summary>
    /// Returns the "status" text inside the top-level "response" object, or empty when parsing
    /// fails, "response" is missing, or "status" is absent (the null token's ToString throws and is
    /// caught).
    /// </summary>
    private string ExtractPurchaseStatus(string purchaseRawResponse)
    {
        try
        {
            JObject resultJObject = JObject.Parse(purchaseRawResponse);
         
            JToken responseToken;
            if (resultJObject.TryGetValue("response", out responseToken))
            {
                JToken userInfoToken = responseToken["status"];
                return userInfoToken.ToString();
            }
        }
        catch 
        {
            return string.Empty;
        }

        return string.Empty;
    }

    /// <summary>
    /// Same lookup as ExtractPurchaseStatus but for "error_code"; a numeric code comes back as its
    /// digits, so the caller compares it as a string.
    /// </summary>
    private string ExtractErrorCode(string purchaseRawResponse)
    {
        try
        {
            JObject resultJObject = JObject.Parse(purchaseRawResponse);

            JToken responseToken;
            if (resultJObject.TryGetValue("response", out responseToken))
            {
                JToken errorToken = responseToken["error_code"];
                return errorToken.ToString();
            }
        }
        catch
        {
            return string.Empty;
        }

        return string.Empty;
    }

    private void PurchaseFailCallback(FacebookSdkCallFailReason failReason, string errorMessage)
    {
        // Only UserCanceledPurchase takes the cancel path; every other reason becomes a failure
        // whose text holds both the reason and the message.
        switch (failReason)
        {
            case FacebookSdkCallFailReason.UserCanceledPurchase:
                OnPurchaseCancelled(errorMessage);
                break;
            default:
                OnPurchaseFailed("Purchase failed: " + failReason + ", Error message: " + errorMessage);
                break;
        }

    }

    private void OnFacebookPurchaseCallback(InAppPurchaseResponse facebookPrePurchaseResponse)
    {
        // CommandNotReceived means the server has no result yet, so the same request is sent again
        // with the flag false, repeating for as long as that code comes back.
        if(facebookPrePurchaseResponse.ErrorCode == ErrorCodeType.CommandNotReceived)
        {
            CkmClient.GetFacebookPurchaseStatus(_currentRequestId, false, OnFacebookPurchaseCallback);
        }
        else
        {
            // Any other code, valid or not, is handed to the base class's validation handler,
            // which notifies listeners.
            OnServerPurchaseValidationResponse(facebookPrePurchaseResponse);
        }
    }

    private void PaymentSuccessHandler()
    {
        CkmClient.GetPremiumItemInfo(_currentItemId, OnServerPurchaseValidationResponse, 0f);
    }

    public override void ClearEventListeners()
    {

    }

    /// <summary>
    /// Looked up from the service locator on every access, not cached.
    /// </summary>
    private CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }
}
