namespace PirateKings.Web_Service.ServerObjects.Wheel
{
    public class BetWheelsData
    {
        public int BetWheelsMinIslandlevel;
        public BetWheel[] Wheels;
    }
}
