public class OutOfSpinsFunnelComponentDataResponse
{
    public string PremiumItemID;
}
