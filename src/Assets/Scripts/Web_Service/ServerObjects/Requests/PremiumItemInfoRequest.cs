/*
 * Request for information on one premium item, named by ItemId and sent together with the base
 * credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class PremiumItemInfoRequest : BasePlayerRequest
    {
        public string ItemId;

        public PremiumItemInfoRequest(string secretKey, string sessionToken, string businessToken, string itemId) : base(secretKey, sessionToken, businessToken)
        {
            this.ItemId = itemId;
        }
    }
}
