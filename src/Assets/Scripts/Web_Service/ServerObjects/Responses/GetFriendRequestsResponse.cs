/*
 * Response carrying an array of FriendRequest entries on top of the base response fields.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using Newtonsoft.Json;
using PirateKings.Managers.Friends;

namespace PirateKings.Web_Service.ServerObjects.Responses
{
    public  class GetFriendRequestsResponse : BaseServerResponse
    {
        public FriendRequest[] FriendRequests;
    }
}
