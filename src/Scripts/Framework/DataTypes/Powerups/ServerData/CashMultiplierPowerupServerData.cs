/*
 * Timed powerup data that adds an integer cash multiplier.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class CashMultiplierPowerupServerData : TimedPowerupServerData
    {
        public int Multiplier;
    }
}
