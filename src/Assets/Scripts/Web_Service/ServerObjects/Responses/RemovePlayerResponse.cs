namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class RemovePlayerResponse : BaseServerResponse
    {
    }
}
