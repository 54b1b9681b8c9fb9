// Stand-in for Prime31's Google Play In-App Billing plug-in: a purchase as Google Play reports it.
public class GooglePurchase
{
	public string orderId;
	public string productId;
	public string purchaseToken;
	public string developerPayload;
	public string originalJson;
	public string signature;
}
