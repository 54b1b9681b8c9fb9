namespace PirateKings.Assets.Scripts.GameFlow.Shop
{
    public enum StoreType
    {
        Regular,
        PowerUp
    }
}
