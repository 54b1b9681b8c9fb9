namespace PirateKings.Framework.DataTypes
{
    public class WheelEconomyDataSlot
    {
        public int Id;
        public string Type;
        public long Val;
    }
}
