namespace PirateKings.Assets.Scripts.GUI.IslandShop
{
    public enum IslandShopItemState
    {
        Available,
        Owned,
        Damaged,
        Locked
    }
}
