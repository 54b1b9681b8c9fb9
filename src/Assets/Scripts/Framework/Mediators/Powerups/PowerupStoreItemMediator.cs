/*
 * Drives one timed-powerup store entry: on register it looks up the powerup matching the view's
 * type, hooks up the powerup and button events, then fills the view with icon, formatted price and
 * timer state. The powerup's Activated and Stopped events start or stop the view's timer, and a
 * buy click becomes a BuyPowerupButtonClickSignal dispatch. Disabling drops all handlers; enabling
 * re-attaches them and refreshes the view so changes made while hidden are shown.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Framework.Services;
using strange.extensions.mediation.impl;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Powerups
{
    public class PowerupStoreItemMediator : Mediator
    {
        [Inject]
        public PowerupIconsData PowerupIconsData { get; set; }

        [Inject]
        public PowerupStoreItemView View { get; set; }

        [Inject]
        public IPowerupManager PowerupManager { get; set; }

        [Inject]
        public BuyPowerupButtonClickSignal BuyPowerupSignal { get; set; }

        private TimedPowerup _powerup;

        public override void OnRegister()
        {
            base.OnRegister();
            // The "as" cast yields null when the manager returns something other than a
            // TimedPowerup, or nothing.
            _powerup = PowerupManager.GetPowerUp(View.PowerupType) as TimedPowerup;
            
            SubscribeToEvents();
            
            SetView();
        }

        private void SetView()
        {
            View.SetView(_powerup, PowerupIconsData[_powerup.Type]);
            var currencyCode = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetCurrencyCode(_powerup.PremiumItemID);
            var formattedPrice = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetFormattedPrice(_powerup.PremiumItemID);
            PremiumItem item;
            // When the ID is absent from PremiumItems, TryGetValue leaves item null and the view
            // receives null.
            JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems.TryGetValue(_powerup.PremiumItemID,
                out item);
            View.SetItemPrice(formattedPrice, currencyCode, item);
            // An active powerup with, say, 30 of 60 seconds left resumes its timer display at 30;
            // otherwise the timer display is stopped.
            if (_powerup.IsActive)
            {
                View.StartPowerup(_powerup.RemainingSeconds, _powerup.DurationInSeconds);
            }
            else
            {
                View.StopPowerup();
            }
        }

        private void SubscribeToEvents()
        {
            _powerup.Stopped += OnPowerupStopped;
            _powerup.Activated += OnPowerupActivated;
            View.BuyButtonClicked += OnBuyPowerupClicked;
        }
        
        public override void OnEnabled()
        {
            base.OnEnabled();
            // Returns when no timed powerup was resolved, since the steps below dereference it.
            if (_powerup == null)
            {
                return;
            }
            // Removing first keeps each handler attached once: removing a handler that is not
            // attached does nothing, so repeated enables never stack duplicate subscriptions.
            UnsubscribeFromEvents();
            SubscribeToEvents();
            SetView();
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            UnsubscribeFromEvents();
        }

        private void UnsubscribeFromEvents()
        {
            _powerup.Stopped -= OnPowerupStopped;
            _powerup.Activated -= OnPowerupActivated;
            View.BuyButtonClicked -= OnBuyPowerupClicked;
        }

        /// <summary>
        /// The type argument is ignored; the times come from the mediator's own powerup.
        /// </summary>
        private void OnPowerupActivated(PowerupType powerupType)
        {
            View.StartPowerup(_powerup.RemainingSeconds, _powerup.DurationInSeconds);
        }

        private void OnPowerupStopped(PowerupType powerupType)
        {
            View.StopPowerup();
        }

        private void OnBuyPowerupClicked()
        {
            // Packs the view's icon and type with the nav-button trigger for whatever handles the
            // purchase signal.
            var buyPowerupSignalData = new BuyPowerupButtonClickSignalData
            {
                PowerupIcon = View.Icon,
                PowerupType = View.PowerupType,
                PurchaseTriggerType = InAppPurchase.PurchaseTriggerType.PowerupNavButton
            };
            BuyPowerupSignal.Dispatch(buyPowerupSignalData);
        }
    }
}
