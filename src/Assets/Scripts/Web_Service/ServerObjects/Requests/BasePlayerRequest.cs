/*
 * Base of the player requests: it stores the secret key, session token and business token that
 * every subclass passes to its constructor.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

using JetBrains.Annotations;
using Newtonsoft.Json;
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class BasePlayerRequest
    {
        public BasePlayerRequest(string secretKey, string sessionToken, string businessToken)
        {
            this.secretKey = secretKey;
            this.sessionToken = sessionToken;
            this.businessToken = businessToken;
        }

        /// <summary>
        /// Public setters let the credentials be replaced after construction.
        /// </summary>
        public string secretKey { get; set; }

        public string sessionToken { get; set; }

        public string businessToken { get; set; }
        
    }
}
