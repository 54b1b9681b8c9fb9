namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class StealIslandHintResponse
    {
        public int IslandIndex;
    }
}
