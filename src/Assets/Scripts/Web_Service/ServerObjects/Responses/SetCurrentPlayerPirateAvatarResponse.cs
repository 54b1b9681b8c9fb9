namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class SetCurrentPlayerPirateAvatarResponse : BaseServerResponse
    {
        public string PirateAvatar;
    }
}
