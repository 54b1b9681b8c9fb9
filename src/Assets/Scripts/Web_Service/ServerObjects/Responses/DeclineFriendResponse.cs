/*
 * Response to declining a friend, with no fields beyond BaseServerResponse.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

public class DeclineFriendResponse : BaseServerResponse
{
    public DeclineFriendResponse() { }
}
