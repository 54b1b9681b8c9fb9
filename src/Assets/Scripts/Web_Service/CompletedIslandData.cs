namespace Assets.Scripts.Web_Service
{
    public class CompletedIslandData
    {
        public byte IslandIndex;
        public byte UpgradeLevel;

        public CompletedIslandData(byte islandIndex, byte upgradeLevel)
        {
            IslandIndex = islandIndex;
            UpgradeLevel = upgradeLevel;
        }
    }
}
