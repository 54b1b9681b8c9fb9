/*
 * Request sending a fourth shield to a friend named by secret key.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SendFourthShieldRequest : BasePlayerRequest
    {
        /// <summary>
        /// friendSecretKey comes first and becomes PlayerId; FBID is always set to the empty
        /// string, and private setters keep both fixed.
        /// </summary>
        public SendFourthShieldRequest(string friendSecretKey, string secretKey, string sessionToken, string businessToken)
            : base(secretKey, sessionToken, businessToken)
        {
            PlayerId = friendSecretKey;
            FBID = string.Empty;
        }

        public string FBID
        {
            get; private set;
        }

        public string PlayerId
        {
            get; private set;
        }
    }
}
