/*
 * Powerup event bus. A successful purchase, a failed purchase and the moment before a powerup
 * animation each have an event carrying the PowerupType, plus a matching Report method.
 */
using System;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;

namespace PirateKings.Game.Events
{
    public interface IPowerupsEventBus
    {
        event Action<PowerupType> PowerupSuccessfullyPurchased;
        event Action<PowerupType> PowerupPurchaseFailed;
		event Action<PowerupType> BeforePowerupAnimationBegins;

		void ReportBeforePowerupAnimationBegins(PowerupType powerup);
		void ReportPowerupSucccessfullyPurchased(PowerupType powerup);
        void ReportPowerupPurchaseFailed(PowerupType powerup);

    }
}
