namespace MideRel.Facebook.DataTypes.SdkCallResults
{
    public class FacebookSdkInitializedResult
    {
    }
}
