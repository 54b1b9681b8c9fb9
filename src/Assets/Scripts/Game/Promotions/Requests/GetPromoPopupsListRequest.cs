/*
 * Request for the list of promo popups that sends the days since last login, the game version
 * number and the client platform along with the credentials.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class GetPromoPopupsListRequest : BasePlayerRequest
    {
        /// <summary>
        /// All three values are set once in the constructor and can only be read from outside the
        /// class.
        /// </summary>
        public int DaysSinceLastLogin { get; private set; }
        public int GameVersion { get; private set; }
        
        public LoginRequest.PlatformType ClientPlatform { get; private set; }

        /// <summary>
        /// The popup values come before the three credential strings here, while some other
        /// requests put their extra value last.
        /// </summary>
        public GetPromoPopupsListRequest(int daysSinceLastLogin, int gameVersion, LoginRequest.PlatformType platform, string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
            DaysSinceLastLogin = daysSinceLastLogin;
            GameVersion = gameVersion;
            ClientPlatform = platform;
        }
    }
}
