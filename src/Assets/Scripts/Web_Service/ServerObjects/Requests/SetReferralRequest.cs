/*
 * Request recording referral details: referral, deep link, sub-publisher and platform strings
 * beside the base credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class SetReferralRequest : BasePlayerRequest
    {
        public string Referral;
        public string DeepLink;
        public string SubPublisher;
        /// <summary>
        /// Platform here is a free string, unlike the LoginRequest.PlatformType enum that other
        /// requests use.
        /// </summary>
        public string Platform;

        public SetReferralRequest(string secretKey, string sessionToken, string businessToken, string referral, string deepLink, string subPublisher, string platform) : base(secretKey, sessionToken, businessToken)
        {
            this.Referral = referral;
            this.Platform = platform;
            this.DeepLink = deepLink;
            this.SubPublisher = subPublisher;
        }
    }
}
