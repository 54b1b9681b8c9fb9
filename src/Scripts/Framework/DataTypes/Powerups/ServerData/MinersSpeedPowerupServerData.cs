/*
 * Untimed powerup data: a float speed multiplier and an active flag.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class MinersSpeedPowerupServerData : PowerupServerData
    {
        public float Multiplier;
        public bool IsActive;
    }
}
