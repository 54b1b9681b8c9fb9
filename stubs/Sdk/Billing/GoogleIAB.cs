// Stand-in for Prime31's Google Play In-App Billing plug-in: no store here, and no one pays. Each call is logged and
// answered at once through GoogleIABManager's events. A purchase is cancelled by the user, as Google Play reports it,
// unless a test's own call sets StandInPaid; nothing else may set it. The store's catalogue lists each product asked
// for, with no price (the prices live in the Play Console).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GoogleIAB
{
	private static readonly List<GooglePurchase> Owned = new List<GooglePurchase>();

	public static bool StandInPaid { get; set; }

	public static void init(string publicKey)
	{
		Log("init");
		GoogleIABManager.BillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		Log("queryInventory " + string.Join(",", skus));
		GoogleIABManager.InventoryQueried(Owned.ToList(), skus.Select(s => new GoogleSkuInfo { productId = s, title = s, price = "", priceCurrencyCode = "" }).ToList());
	}

	public static void purchaseProduct(string sku, string developerPayload = "")
	{
		Log("purchaseProduct " + sku + (StandInPaid ? ": paid" : ": cancelled"));
		if (!StandInPaid)
		{
			GoogleIABManager.PurchaseFailed("User canceled. (response: -1005:User cancelled)", -1005);
			return;
		}
		string orderId = "GPA.STANDIN-" + Guid.NewGuid().ToString("N");
		string token = Guid.NewGuid().ToString("N");
		var purchase = new GooglePurchase
		{
			orderId = orderId,
			productId = sku,
			purchaseToken = token,
			developerPayload = developerPayload,
			originalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + sku + "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
				+ ",\"purchaseState\":0,\"developerPayload\":\"" + developerPayload + "\",\"purchaseToken\":\"" + token + "\"}",
			signature = ""
		};
		Owned.Add(purchase);
		GoogleIABManager.Purchased(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = Owned.FirstOrDefault(p => p.productId == sku);
		Log("consumeProduct " + sku + (purchase == null ? ": not owned" : ""));
		if (purchase == null)
		{
			GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
			return;
		}
		Owned.Remove(purchase);
		GoogleIABManager.Consumed(purchase);
	}

	private static void Log(string message)
	{
		Debug.Log("[Google Play billing stand-in] " + message);
	}
}
