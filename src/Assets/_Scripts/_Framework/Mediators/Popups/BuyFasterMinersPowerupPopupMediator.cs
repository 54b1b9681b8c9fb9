/*
 * Runs the purchase popup for the miners-speed powerup. On open it writes a trace entry, locks
 * input to UGUI only, fills in price, description and sale state from the powerup and shop data,
 * then wires the buttons. The purchase button dispatches a purchase signal and leaves the popup
 * open. Closing, by button or by popup-manager request, releases the lock and then calls
 * CloseView.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Input;
using strange.extensions.context.api;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    public class BuyFasterMinersPowerupPopupMediator : BasePopupMediator<EmptyPopupData>
    {

        #region Fields

        /// <summary>
        /// Lock taken in Initialize and released in OnCloseViewClicked before the view closes.
        /// </summary>
        private InputLockObject _inputLockObj;

        #endregion Fields

        #region Properties

        [Inject]
        public BuyFasterMinersPowerupPopupView View
        {
            get;
            set;
        }

        [Inject]
        public BuyPowerupButtonClickSignal PurchaseSignal
        {
            get;
            set;
        }

        #endregion Properties

        #region BasePopup

        protected override void Initialize()
        {
            base.Initialize();

            JellyServiceLocator.TraceLogManager.WriteEntry("Opening Miners PowerUp pop-up", "Main");
            _inputLockObj = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "BuyFasterMinersPowerupPopupMediator", "showing popup BuyFasterMinersPowerup", false));

            SetPopupContent();

            SubscribeOnViewEvents();
        }

        #endregion BasePopupMediator

        #region FasterMinersPowerup

        private void SetPopupContent()
        {
            // Every shop lookup uses the powerup's PremiumItemID, so price, currency and discount
            // all come from the same shop item.
            PowerupBase powerup = JellyServiceLocator.PowerupManager.GetPowerUp(PowerupType.MinersSpeed);

            //Display price
            string currencyCode = ShopManager.Instance.GetCurrencyCode(powerup.PremiumItemID);
            string formattedPrice = ShopManager.Instance.GetFormattedPrice(powerup.PremiumItemID);
            View.SetPopupPrice(formattedPrice, currencyCode);

            //Display powerup description.
            MinersSpeedPowerup faster = powerup as MinersSpeedPowerup;
            // The description format string gets the multiplier, read after casting the powerup to
            // MinersSpeedPowerup.
            string description = string.Format(PirateKingStrings.Powerups.FasterMinersPopupDescription, faster.Multiplier);
            View.SetPopupDescription(description);

            //Display sale view.
            PremiumItem premiumItem = ShopManager.Instance.PremiumItems[powerup.PremiumItemID];
            // Any discount above zero switches to the sale view; zero or less shows the regular
            // view.
            bool isPowerupOnSale = premiumItem.ItemDiscountAmount > 0;
            if (isPowerupOnSale)
            {
                // "N0" formats the number with no decimals, so a discount of 25 shows as "25".
                string discountPercentage = premiumItem.ItemDiscountAmount.ToString("N0"); //no decimals           
                View.SetSale(discountPercentage);
            }
            else
            {
                View.SetNonSale();
            }
        }

        #endregion FasterMinersPowerup

        protected override void ClosePopupRequested()
        {
            // A manager close request takes the same path as the close button, so the input lock
            // is released as well.
            OnCloseViewClicked();
        }

        protected override void Remove()
        {
            base.Remove();

            UnsubscribeFromViewEvents();
        }



        #region Popup view events.

        private void SubscribeOnViewEvents()
        {
            View.CloseClicked -= OnCloseViewClicked;
            View.CloseClicked += OnCloseViewClicked;

            View.PurchaseButtonClicked -= OnPurchasePowerupClicked;
            View.PurchaseButtonClicked += OnPurchasePowerupClicked;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.PurchaseButtonClicked -= OnPurchasePowerupClicked;
            View.CloseClicked -= OnCloseViewClicked;
        }

        private void OnCloseViewClicked()
        {
            // Unlock comes before CloseView, which destroys the view and removes this mediator.
            JellyServiceLocator.InputManager.UnlockInput(_inputLockObj);
            CloseView(View);
        }

        private void OnPurchasePowerupClicked()
        {
            // The signal carries the powerup type and the MyIslands purchase trigger; the purchase
            // itself happens wherever the signal is handled.
            BuyPowerupButtonClickSignalData purchaseSignalData = new BuyPowerupButtonClickSignalData();
            purchaseSignalData.PowerupType = PowerupType.MinersSpeed;
            purchaseSignalData.PurchaseTriggerType = InAppPurchase.PurchaseTriggerType.MyIslands;
            PurchaseSignal.Dispatch(purchaseSignalData);
        }

        #endregion Popup view events.
    }
}
