using System;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;

namespace PirateKings.Game.Events
{
    public class PowerupsEventBus : IPowerupsEventBus
    {
        public event Action<PowerupType> PowerupSuccessfullyPurchased;
        public event Action<PowerupType> PowerupPurchaseFailed;
        public event Action<PowerupType> BeforePowerupAnimationBegins;

        public void ReportBeforePowerupAnimationBegins(PowerupType powerup)
        {
            BeforePowerupAnimationBegins.SafeInvoke(powerup);
        }

        public void ReportPowerupSucccessfullyPurchased(PowerupType powerup)
        {
            PowerupSuccessfullyPurchased.SafeInvoke(powerup);
        }

        public void ReportPowerupPurchaseFailed(PowerupType powerup)
        {
            PowerupPurchaseFailed.SafeInvoke(powerup);
        }
    }
}
