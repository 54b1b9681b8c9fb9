/*
 * Mediates an upsell popup that offers a larger item in place of an original product. Initialize
 * logs the open to analytics, wires the view's close and purchase events and the Android
 * close-popup event, builds the view and then locks input to UI-only. OnRemove logs the close,
 * releases that lock and detaches the Android handler. Closing by button, by Android event or by
 * purchase all goes through CloseView.
 */
namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    using System;
    using Assets.Scripts.Framework.Views.Popups;
    using PirateKings.Framework.DataTypes;
    using PirateKings.Framework.Mediators;
    using Input;

    public class UpsalePopupMediator : BasePopupMediator<UpsalePopupData>
    {
        [Inject]
        public AndroidInputManager AndroidInputManager { get; set; }

        [Inject]
        public UpsalePopupView UpsalePopupView { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        /// <summary>
        /// Lock taken in LockInput and released in OnRemove.
        /// </summary>
        private InputLockObject _lockObject;

        protected override void Initialize()
        {
            base.Initialize();

            AnalyticsManager.LogPopupOpened(MessagePopup.PopupType.PromotionUpsell, PopupTrigger.None, -1,
                string.Empty, string.Empty, -1, string.Empty);

            SubscribeToEvents();
            SetupView();
            LockInput();
        }

        private void LockInput()
        {
            _lockObject =
                InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, name, "Upsale Popup"));
        }

        private void SetupView()
        {
            var shop = JellySingletonHolder<ShopManager, ShopManager>.Instance;
            // Both prices come from the shop. The original product's price is shown as the old
            // price next to the upsell product's price. The message text comes from the login
            // response variables, while the currency code is read from the upsell product data
            // rather than from the shop.
            string oldPrice = shop.GetFormattedPrice(PopupData.OriginalProduct.ID);
            string newPrice = shop.GetFormattedPrice(PopupData.UpsaleProduct.ID);
            string message = LoginResponseContainer.LoginResponse.Variables.upsale_msg;

            UpsalePopupView.SetupView(message, newPrice, PopupData.UpsaleProduct.CurrencyCode, oldPrice,
                PopupData.UpsaleItem.Amount, PopupData.UpsaleItem.Type);
        }

        private void SubscribeToEvents()
        {
            UpsalePopupView.CloseClicked += UpsalePopupViewOnCloseClicked;
            UpsalePopupView.PurchaseButtonPressed += UpsalePopupViewOnPurchaseButtonPressed;
            // Removing before adding keeps at most one Android subscription for this handler.
            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnOnClosePopup;
            AndroidInputManager.OnClosePopup += AndroidInputManagerOnOnClosePopup;
        }

        private bool AndroidInputManagerOnOnClosePopup()
        {
            CloseView(UpsalePopupView);
            return true;
        }

        private void UpsalePopupViewOnCloseClicked()
        {
            CloseView(UpsalePopupView);
        }

        private void UpsalePopupViewOnPurchaseButtonPressed()
        {
            var item = PopupData.UpsaleItem;
            // Buys the upsell item, not the original product, tagged with the PromotionUpsell
            // trigger, and closes at once without waiting for the purchase result.
            JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(item.ID, item.Type,
                InAppPurchase.PurchaseTriggerType.PromotionUpsell, string.Empty);
            CloseView(UpsalePopupView);
        }


        public override void OnRemove()
        {
            base.OnRemove();
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.PromotionUpsell, AnalyticsManager.ExtraData.Empty,
                PopupTrigger.None, -1, string.Empty, string.Empty, -1, string.Empty);
            InputManager.UnlockInput(_lockObject);
            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnOnClosePopup;
        }
    }
}
