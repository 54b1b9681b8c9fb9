namespace MideRel.Facebook.DataTypes.Json
{
    public class FacebookAuth
    {
    }
}
