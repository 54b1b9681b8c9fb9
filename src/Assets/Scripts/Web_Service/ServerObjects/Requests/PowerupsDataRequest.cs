/*
 * Request for power-up data that carries only the base credentials and no other fields.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class PowerupsDataRequest : BasePlayerRequest
    {
        public PowerupsDataRequest(string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
        }
    }
}
