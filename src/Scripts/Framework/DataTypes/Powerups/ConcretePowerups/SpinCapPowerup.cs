/*
 * A timed powerup that carries a spin cap value from server data and is tagged as the spin cap
 * type, with timing left to its base.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;


namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups
{
    public class SpinCapPowerup : TimedPowerup
    {
        public SpinCapPowerup(SpinCapPowerupServerData data) : base( data )
        {
            Type = PowerupType.SpinCap;
            Cap = data.Cap;
        }

        public int Cap { get; set; }
    }
}
