using PirateKings.Framework.DataTypes;

namespace PirateKings.Web_Service.ServerObjects.Wheel
{
    public class WheelEconomyData
    {
        public WheelEconomyDataSlot[] Slots;
    }
}
