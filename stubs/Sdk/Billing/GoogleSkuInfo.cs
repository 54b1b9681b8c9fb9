// Stand-in for Prime31's Google Play In-App Billing plug-in: a product as the store lists it.
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
	public string priceCurrencyCode;
}
