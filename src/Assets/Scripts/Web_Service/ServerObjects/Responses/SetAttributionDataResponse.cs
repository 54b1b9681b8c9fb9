namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class SetAttributionDataResponse : BaseServerResponse
    {
    }
}
