/*
 * Request that sends a language string with the credentials; the string is stored exactly as
 * given, with no check.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SetLanguageRequest : BasePlayerRequest
    {
        public string Language;

        public SetLanguageRequest(string language, string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
            this.Language = language;
        }
    }
}
