/*
 * Drives the double-hit powerup button. On register it listens for the view's watch click and for
 * the event bus's double-hit video result. Each time it is enabled it asks the powerup manager for
 * the double-hit powerup and either hands it to the view or destroys the game object. A click
 * dispatches a purchase signal, a failed video resets the view, and OnRemove detaches both
 * handlers.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Powerups
{
    public class DoubleHitPowerupMediator : Mediator
    {

        [Inject]
        public DoubleHitPowerupView View { get; set; }

        [Inject]
        public GetDoubleHitPowerupSignal GetDoubleHitPowerupSignal { get; set; }

        [Inject]
        public IPirateKingsGameplayEventBus GameplayEventBus { get; set; }

        [Inject]
        public IPowerupManager PowerupManager { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            // Removing before adding keeps one subscription even if OnRegister runs again.
            View.OnWatchButtonClick -= OnViewWatchButtonClick;
            View.OnWatchButtonClick += OnViewWatchButtonClick;

            GameplayEventBus.DoubleHitPowerupRvWatched -= OnDoubleHitPowerupRvWatched;
            GameplayEventBus.DoubleHitPowerupRvWatched += OnDoubleHitPowerupRvWatched;
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            var powerup = PowerupManager.GetPowerUp(PowerupType.DoubleHit);
            if (powerup != null)
            {
                // The cast assumes the manager returns a DoubleHitPowerup for
                // PowerupType.DoubleHit.
                View.SetPowerup((DoubleHitPowerup)powerup);
            }
            else
            {
                // With no powerup available the button removes itself; Unity's Destroy takes
                // effect at the end of the frame, not immediately.
                Destroy(gameObject);
            }
        }

        private void OnViewWatchButtonClick()
        {
            // The request names the powerup, marks the purchase as coming from the powerup nav
            // button, and passes the view's icon along.
            var buyPowerupSignalData = new BuyPowerupButtonClickSignalData
            {
                PowerupType = PowerupType.DoubleHit,
                PurchaseTriggerType = InAppPurchase.PurchaseTriggerType.PowerupNavButton,
                PowerupIcon = View.Icon
            };
            GetDoubleHitPowerupSignal.Dispatch(buyPowerupSignalData);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.OnWatchButtonClick -= OnViewWatchButtonClick;
            GameplayEventBus.DoubleHitPowerupRvWatched -= OnDoubleHitPowerupRvWatched;
        }

        private void OnDoubleHitPowerupRvWatched(bool success)
        {
            // Only a failed watch resets the view; a successful one leaves it as it is.
            if (!success)
            {
                View.ResetPowerupView();
            }
        }
    }
}
