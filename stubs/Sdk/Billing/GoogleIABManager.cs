// Stand-in for Prime31's Google Play In-App Billing plug-in: the events with which the store answers GoogleIAB's calls (the
// stand-in's store is always reached, so billingNotSupportedEvent and queryInventoryFailedEvent are never raised).
using System;
using System.Collections.Generic;

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported()
	{
		billingSupportedEvent?.Invoke();
	}

	internal static void InventoryQueried(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		queryInventorySucceededEvent?.Invoke(purchases, skus);
	}

	internal static void Purchased(GooglePurchase purchase)
	{
		purchaseSucceededEvent?.Invoke(purchase);
	}

	internal static void PurchaseFailed(string error, int response)
	{
		purchaseFailedEvent?.Invoke(error, response);
	}

	internal static void Consumed(GooglePurchase purchase)
	{
		consumePurchaseSucceededEvent?.Invoke(purchase);
	}

	internal static void ConsumeFailed(string error)
	{
		consumePurchaseFailedEvent?.Invoke(error);
	}
}
