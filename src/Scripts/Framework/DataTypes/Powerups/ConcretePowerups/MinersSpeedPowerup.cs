/*
 * An untimed powerup whose active state and float multiplier come straight from server data.
 * Activating it also makes CompletedIslandsDataManager recompute the cash rate once the base has
 * marked it active.
 */
using Assets.Scripts.Web_Service;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;


namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups
{
    public class MinersSpeedPowerup : PowerupBase
    {
        public MinersSpeedPowerup(MinersSpeedPowerupServerData data) : base( data )
        {
            Type = PowerupType.MinersSpeed;
            IsActive = data.IsActive;
            Multiplier = data.Multiplier;
        }

        public float Multiplier { get; set; }

        public override void Activate()
        {
            base.Activate();
            CompletedIslandsDataManager.UpdateCashRate();
        }
    }
}
