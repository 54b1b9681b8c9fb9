namespace PirateKings.Web_Service.ServerObjects.Wheel
{
    public class BetWheel
    {
        public int BetMultiplier;
        public int SpinCost;
        public WheelEconomyData Wheel;
    }
}
