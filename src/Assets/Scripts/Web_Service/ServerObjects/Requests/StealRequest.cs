/*
 * Steal request built on the friends list request that adds a one-byte steal index, so the index
 * can only be 0 to 255.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class StealRequest : FriendsListRequest
    {
        public byte StealIndex;

        public StealRequest(string secretKey, string sessionToken, string businessToken, byte stealIndex, string[] friendFbiDs) : base(secretKey, sessionToken, businessToken, friendFbiDs)
        {
            this.StealIndex = stealIndex;
            this.FriendFBIDs = friendFbiDs;
        }
    }
}
