using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace Web_Service.ServerObjects.Requests
{
    public class GetGiftDataRequest : BasePlayerRequest
    {
        public GetGiftDataRequest(string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
        }
    }
}
