/*
 * Request body for declining a friend request, carrying the three base credentials plus a
 * PlayerId.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

using JetBrains.Annotations;
namespace PirateKings.Web_Service.ServerObjects.Requests
{
    public class DeclineFriendRequest : BasePlayerRequest
    {
        public string PlayerId;
        public DeclineFriendRequest(string secretKey, string sessionToken, string businessToken, string friendSecretKey) : base(secretKey, sessionToken, businessToken)
        {
            // PlayerId is filled from friendSecretKey, so callers pass the other player's secret
            // key.
            this.PlayerId = friendSecretKey;
        }

        
    }
}
