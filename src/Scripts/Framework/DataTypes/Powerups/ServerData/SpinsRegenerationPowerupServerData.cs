/*
 * Timed powerup data that carries a number of spins to add.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class SpinsRegenerationPowerupServerData : TimedPowerupServerData
    {
        public int SpinsToAdd;
    }
}
