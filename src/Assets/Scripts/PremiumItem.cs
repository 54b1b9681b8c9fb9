public class PremiumItem
{
    public string ID;
    public long Amount;
    public InAppType Type;
    public int PriceTier;
    public int ItemDiscountAmount;
    public int ItemAmountFree;
    public float OldItemPrice;
    public bool IsItemBestValue;
    public bool IsItemBestSeller;
    public PirateKings.Assets.Scripts.Web_Service.ServerObjects.Types.TriggeredPremiumStoreSaleType SaleType;
}
