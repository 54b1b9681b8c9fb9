/*
 * Common server fields that PowerupBase copies: name, description, premium item id and store
 * index.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class PowerupServerData
    {
        public string PowerupName;
        public string Description;
        public string PremiumItemID;
        public int IndexAtStore;
    }
}
