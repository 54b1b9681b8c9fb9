namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class VideoStealIslandHintResponse : BaseServerResponse
    {
        public StealIslandHintResponse StealHint;
        public int RemainingStealHintRVCap;
        public string AdProvider;
    }
}
