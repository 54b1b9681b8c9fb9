/*
 * Request that sends attribution data together with the game version and the platform, using
 * LoginRequest's platform codes.
 */
using Newtonsoft.Json;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SetAttributionDataRequest : BasePlayerRequest
    {
        /// <summary>
        /// JsonProperty makes Newtonsoft write this field under the key "AppsFlyerID", not under
        /// the member name AppsFlyerId.
        /// </summary>
        [JsonProperty("AppsFlyerID")]
        public string AppsFlyerId;
        /// <summary>
        /// The attribution payload is passed through as one raw string; the constructor does not
        /// parse it.
        /// </summary>
        public string RawAttributionData;
        public int GameVersion;
        public LoginRequest.PlatformType Platform;

        public SetAttributionDataRequest(string secretKey, string sessionToken, string businessToken, string appsFlyerId, string rawAttributionData, int gameVersion, LoginRequest.PlatformType platform) : base(secretKey, sessionToken, businessToken)
        {
            this.RawAttributionData = rawAttributionData;
            this.GameVersion = gameVersion;
            this.Platform = platform;
            this.AppsFlyerId = appsFlyerId;
        }
    }
}
