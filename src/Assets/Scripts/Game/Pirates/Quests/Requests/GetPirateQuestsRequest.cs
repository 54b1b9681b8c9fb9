/*
 * Pirate quest list request that adds nothing to the base request; the constructor only forwards
 * the secret key, session token and business token.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class GetPirateQuestsRequest : BasePlayerRequest
    {
        public GetPirateQuestsRequest(string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
            
        }
    }
}
