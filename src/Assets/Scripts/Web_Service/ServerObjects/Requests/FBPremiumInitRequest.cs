/*
 * Request that starts an FB premium purchase for one item, given as PremiumItemId beside the base
 * credentials.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class FBPremiumInitRequest : BasePlayerRequest
    {
        public string PremiumItemId;

        public FBPremiumInitRequest(string secretKey, string sessionToken, string businessToken, string premiumItemId) : base(secretKey, sessionToken, businessToken)
        {
            this.PremiumItemId = premiumItemId;
        }

        
    }
}
