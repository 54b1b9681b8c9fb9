namespace Web_Service.ServerObjects.DataObjects
{
    public enum GiftValuableType
    {
        Unknown,
        Cash,
        Spins,
        Shield,
        SlotCoin
    }
}
