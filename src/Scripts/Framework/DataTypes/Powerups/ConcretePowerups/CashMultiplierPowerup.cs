/*
 * A timed powerup that copies its integer multiplier from server data and tags itself as the cash
 * multiplier type, leaving timing to its base.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;


namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups
{
    public class CashMultiplierPowerup : TimedPowerup
    {
        public CashMultiplierPowerup(CashMultiplierPowerupServerData data) : base( data )
        {
            Multiplier = data.Multiplier;
            Type = PowerupType.CashMultiplier;
        }

        public int Multiplier { get; set; }
    }
}
