/// <summary>
/// Response to approving a friend, adding nothing to BaseServerResponse.
/// </summary>
public class ApproveFriendResponse : BaseServerResponse
{
    public ApproveFriendResponse() { }
}
