/*
 * Response carrying the SimplePlayer found for the code that was looked up.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class GetPlayerByCodeResponse : BaseServerResponse
    {
        public SimplePlayer InvitedPlayer;
    }
}
