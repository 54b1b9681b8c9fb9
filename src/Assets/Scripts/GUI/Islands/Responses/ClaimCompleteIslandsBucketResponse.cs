/*
 * Response carrying the amount claimed from the completed-islands bucket and the bucket's new
 * amount.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

using JetBrains.Annotations;
using Newtonsoft.Json;
public class ClaimCompleteIslandsBucketResponse : BaseServerResponse
{
    public long ClaimAmount;
    public long NewBucketAmount;
}
