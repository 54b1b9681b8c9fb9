/*
 * Request for the player's language data, holding nothing but the base credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class GetLanguageRequest : BasePlayerRequest
    {
        public GetLanguageRequest(string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {

        }
    }
}
