namespace PirateKings.Framework.DataTypes.Store
{
    public class TriggeredSalePremiumItem
    {
        public InAppType Type;
        public PremiumItem PremiumItem;
    }
}
