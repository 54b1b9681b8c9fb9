public class InAppPurchaseResponse : BaseServerResponse
{
    public string PremiumItemId;
    public InAppType PurchaseType;
    public int RemainingSeconds;
    public string Result;
}
