/*
 * Request asking for the status of an FB premium purchase, named by the PurchaseId string,
 * alongside the base credentials.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class FBPremiumStatusRequest : BasePlayerRequest
    {
        public string PurchaseId;

        public FBPremiumStatusRequest(string secretKey, string sessionToken, string businessToken, string purchaseId) : base(secretKey, sessionToken, businessToken)
        {
            this.PurchaseId = purchaseId;
        }

        
    }
}
