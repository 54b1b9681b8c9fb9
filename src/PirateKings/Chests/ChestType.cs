namespace PirateKings.Chests
{
    public enum ChestType
    {
        Wooden,
        Avatar
    }
}
