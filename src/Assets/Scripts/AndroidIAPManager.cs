using System.Collections.Generic;
using System.Linq;
using MideRel;
using PirateKings.InAppPurchase;

public class AndroidIAPManager : IAPManagerBase
{
    public AndroidIAPManager(Dictionary<string, PremiumItem> premiumItems)
        : base(premiumItems)
    {
    }

    private CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }

    protected override void PlatformInitialize()
    {
        GoogleIAB.init(JellyServiceLocator.GameConfig.AndroidPublicKey);
    }

    protected override void RegisterEvents()
    {
        GoogleIABManager.billingSupportedEvent += OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += ProductListFailed;
        GoogleIABManager.queryInventorySucceededEvent += OnInventoryQueried;
        GoogleIABManager.queryInventoryFailedEvent += ProductListFailed;
        GoogleIABManager.purchaseSucceededEvent += ValidatePurchase;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
    }

    public override void ClearEventListeners()
    {
        GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= ProductListFailed;
        GoogleIABManager.queryInventorySucceededEvent -= OnInventoryQueried;
        GoogleIABManager.queryInventoryFailedEvent -= ProductListFailed;
        GoogleIABManager.purchaseSucceededEvent -= ValidatePurchase;
        GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
    }

    protected override void Buy(string item)
    {
        GoogleIAB.purchaseProduct(item);
    }

    private void OnBillingSupported()
    {
        GoogleIAB.queryInventory(PremiumItems.Keys.ToArray());
    }

    private void OnInventoryQueried(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        foreach (var sku in skus)
        {
            ShopProductsDic[sku.productId] = new ShopProduct(sku.productId, sku.price, sku.priceCurrencyCode);
        }

        IsInit = true;
        foreach (var purchase in purchases)
        {
            ValidatePurchase(purchase);
        }
    }

    private void ValidatePurchase(GooglePurchase purchase)
    {
        CkmClient.HandleGoogleStorePurchase(purchase.productId, purchase.originalJson, purchase.signature, _currentSaleType, response =>
        {
            if (response.IsValid)
            {
                GoogleIAB.consumeProduct(purchase.productId);
            }

            OnServerPurchaseValidationResponse(response);
        });
    }
}
