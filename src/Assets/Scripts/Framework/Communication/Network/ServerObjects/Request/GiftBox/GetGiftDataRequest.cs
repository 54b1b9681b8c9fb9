/*
 * Request with no fields of its own for fetching gift-box data; it carries only the three
 * credentials that BasePlayerRequest stores.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

using JetBrains.Annotations;
using Newtonsoft.Json;
namespace Web_Service.ServerObjects.Requests
{
    public class GetGiftDataRequest : BasePlayerRequest
    {
        public GetGiftDataRequest(string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
        }
    }
}
