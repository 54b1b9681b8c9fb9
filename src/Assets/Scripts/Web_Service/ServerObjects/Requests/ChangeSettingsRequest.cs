/*
 * Request to change the player's flag and avatar, each sent as a string beside the base
 * credentials; the constructor stores both unchanged.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class ChangeSettingsRequest : BasePlayerRequest
    {
        public string NewFlag;
        public string NewAvatar;

        public ChangeSettingsRequest(string secretKey, string sessionToken, string businessToken, string newFlag, string newAvatar) : base(secretKey, sessionToken, businessToken)
        {
            this.NewFlag = newFlag;
            this.NewAvatar = newAvatar;
        }
    }
}
