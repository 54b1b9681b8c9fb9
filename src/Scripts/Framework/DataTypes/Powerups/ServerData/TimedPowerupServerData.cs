/*
 * Powerup data that adds a total duration and the seconds remaining.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class TimedPowerupServerData : PowerupServerData
    {
        public int DurationInSeconds;
        public int RemainingSeconds;
    }
}
