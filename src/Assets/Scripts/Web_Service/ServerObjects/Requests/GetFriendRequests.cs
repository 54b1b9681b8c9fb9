/*
 * Request for the player's friend requests; it carries only the base credentials.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

public class GetFriendRequests : BasePlayerRequest
{
    public GetFriendRequests(string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
    {
    }
}
