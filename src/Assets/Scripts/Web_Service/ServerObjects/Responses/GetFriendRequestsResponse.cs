using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Managers.Friends;

namespace PirateKings.Web_Service.ServerObjects.Responses
{
    public  class GetFriendRequestsResponse : BaseServerResponse
    {
        public FriendRequest[] FriendRequests;
    }
}
