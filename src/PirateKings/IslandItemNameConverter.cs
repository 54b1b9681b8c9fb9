namespace PirateKings
{
    public static class IslandItemNameConverter
    {
        public static string GetItemName(IslandItemType itemType)
        {
            return itemType.ToString();
        }
    }
}
