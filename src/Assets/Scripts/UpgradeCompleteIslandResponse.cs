public class UpgradeCompleteIslandResponse : BaseServerResponse
{
    public long CurrentBucketCashAmount;
}
