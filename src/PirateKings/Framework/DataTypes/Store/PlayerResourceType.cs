namespace PirateKings.Framework.DataTypes.Store
{
    public enum PlayerResourceType
    {
        Cash,
        Spins,
        Shield,
        SlotMachineCoin,
        Star
    }
}
