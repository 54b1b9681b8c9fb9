namespace PirateKings.Web_Service.ServerObjects.Responses
{
    public class SendGiftBoxResponse : BaseServerResponse
    {
    }
}
