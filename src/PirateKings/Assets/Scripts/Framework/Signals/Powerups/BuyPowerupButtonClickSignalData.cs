using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.InAppPurchase;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Signals.Powerups
{
    public class BuyPowerupButtonClickSignalData
    {
        public PowerupType PowerupType { get; set; }
        public PurchaseTriggerType PurchaseTriggerType { get; set; }
        public GameObject PowerupIcon { get; set; }
    }
}
