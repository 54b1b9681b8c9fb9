using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;

namespace PirateKings.Framework.Services
{
    public interface IPowerupManager
    {
        List<PowerupBase> Powerups { get; }

        PowerupBase GetPowerUp(PowerupType type);

        bool IsPowerupExists(PowerupType type);

        void ActivatePurchasedPowerUps();
    }
}
