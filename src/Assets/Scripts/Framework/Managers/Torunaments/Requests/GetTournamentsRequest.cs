/*
 * Tournament list request with no fields of its own; it adds nothing beyond the three credential
 * strings handed to the base constructor.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class GetTournamentsRequest : BasePlayerRequest
    {
        public GetTournamentsRequest(string secretKey, string sessionToken, string businessToken)
            : base(secretKey, sessionToken, businessToken)
        {
        }
    }
}
