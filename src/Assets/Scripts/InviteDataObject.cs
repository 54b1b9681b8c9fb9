using MideRel.Facebook.DataTypes.Json;

public class InviteDataObject
{
    public FacebookFriend facebookUser;
    public bool isMarked;

    public InviteDataObject(FacebookFriend facebookUser)
    {
        this.facebookUser = facebookUser;
    }
}
