/*
 * Request setting the push flag; IsEnabled is a string, not a bool, and is stored exactly as
 * passed.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class SetPushRequest : BasePlayerRequest
    {
        public string IsEnabled;

        public SetPushRequest(string secretKey, string sessionToken, string businessToken, string isEnabled) : base(secretKey, sessionToken, businessToken)
        {
            this.IsEnabled = isEnabled;
        }
    }
}
