/*
 * Debug variant of the powerup purchase. It skips the shop and asks the fake response data
 * singleton to make a debug purchase of the powerup's type, passing the result into the base
 * OnPurchaseEnd. Effects, events and cleanup then run as for a real purchase.
 */
using strange.extensions.command.impl;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Framework.ScriptableObjectTypes;
using PirateKings.Assets.Scripts.Framework.Services;
using Assets.Scripts.GUI;
using PirateKings.Game.Events;
using PirateKings.Utils;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Commands.Powerups
{
    public class FakeBuyPowerupCommand : BuyPowerupCommand
    {
        public FakeBuyPowerupCommand(BuyPowerupButtonClickSignalData data) : base(data)
        { }

        protected override void PurchasePowerup(PowerupBase powerup)
        {
            FakePowerupsManagerResponseData.Instance.MakeDebugPurchase(powerup.Type, OnPurchaseEnd);
        }
    }
}
