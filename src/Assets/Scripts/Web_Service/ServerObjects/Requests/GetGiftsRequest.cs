/*
 * Request for the player's gifts; like GetGiftDataRequest, it carries only the three base
 * credentials.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

using Newtonsoft.Json;
namespace Web_Service.ServerObjects.Requests
{
    public class GetGiftsRequest : BasePlayerRequest
    {
        public GetGiftsRequest(string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
        }
    }
}
