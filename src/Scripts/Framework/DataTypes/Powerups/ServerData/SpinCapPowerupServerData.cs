/*
 * Timed powerup server data plus the spin cap that SpinCapPowerup copies.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class SpinCapPowerupServerData : TimedPowerupServerData
    {
        public int Cap;
    }
}
