/*
 * Request to claim a rewarded-video bonus, with a retry count, a placement type and an optional
 * out-of-spins funnel step index.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class VideoBonusClaimRequest : BasePlayerRequest
    {
        /// <summary>
        /// OutOfSpinFunnelIndex defaults to null, so callers can omit it and
        /// OutOfSpinsFunnelStepIndex then stays null.
        /// </summary>
        public VideoBonusClaimRequest(string secretKey, string sessionToken, string businessToken, int retryCount, RewardedVideoPlacementType placementType, int? OutOfSpinFunnelIndex = null) : base(secretKey, sessionToken, businessToken)
        {
            RetryCount = retryCount;
            PlacementType = placementType;
            OutOfSpinsFunnelStepIndex = OutOfSpinFunnelIndex;
        }

        public int RetryCount { get; set; }

        public int? OutOfSpinsFunnelStepIndex { get; set; }

        public RewardedVideoPlacementType PlacementType { get; set; }
    }
}
