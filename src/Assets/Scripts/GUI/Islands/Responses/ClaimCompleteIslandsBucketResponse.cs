using Assets.Scripts.Web_Service.ServerObjects.Responses;

public class ClaimCompleteIslandsBucketResponse : BaseServerResponse
{
    public long ClaimAmount;
    public long NewBucketAmount;
}
