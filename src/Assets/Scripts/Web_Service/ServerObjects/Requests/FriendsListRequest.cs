/*
 * Request sending a list of friend FBIDs with the base credentials.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

using Newtonsoft.Json;
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class FriendsListRequest : BasePlayerRequest
    {
        public string[] FriendFBIDs;

        public FriendsListRequest(string secretKey, string sessionToken, string businessToken, string[] friendFbiDs) : base(secretKey, sessionToken, businessToken)
        {
            // The caller's array is stored by reference, so changing that array before sending
            // also changes the request.
            this.FriendFBIDs = friendFbiDs;
        }
    }


    
}
