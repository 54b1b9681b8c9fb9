/*
 * A timed powerup that adds its extra spins to the spin bar on activation and resets the bar's
 * extra spins on stop. Each step checks for a spin bar instance, so without one only the bar
 * update is skipped.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;


namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups
{
    public class SpinRegenerationPowerup : TimedPowerup
    {
        public SpinRegenerationPowerup(SpinsRegenerationPowerupServerData data) : base( data )
        {
            Type = PowerupType.SpinRegeneration;
            SpinsToAdd = data.SpinsToAdd;
        }

        public int SpinsToAdd { get; set; }

        public override void Activate()
        {
            base.Activate();
            if(SpinBar.Instance != null)
            {
                SpinBar.Instance.AddExtraSpinsAmount(SpinsToAdd);
            }
        }

        public override void Stop()
        {
            base.Stop();
            if(SpinBar.Instance != null)
            {
                SpinBar.Instance.ResetExtraSpins();
            }
        }
    }
}
