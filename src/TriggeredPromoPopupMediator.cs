/*
 * Mediates a promotional purchase popup. On initialization it logs the open to analytics, wires
 * the view's close and purchase events and the Android close-popup event, and fills the view with
 * the premium item's formatted price and currency from the shop singleton. It then locks input to
 * UI-only and reports the sale as shown. The close button, the Android close event and a purchase
 * all end in CloseView. OnRemove logs the close, releases the input lock taken in Initialize and
 * detaches the Android handler.
 */
namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    using Assets.Scripts.Framework.Views.Popups;
    using PirateKings.Framework.DataTypes;
    using PirateKings.Framework.Mediators;
    using Input;

    public class TriggeredPromoPopupMediator : BasePopupMediator<TriggeredPromoPopupData>
    {
        [Inject]
        public AndroidInputManager AndroidInputManager { get; set; }

        [Inject]
        public CKMClient CkmClient { get; set; }

        [Inject]
        public TriggeredPromoPopupView PopupView { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        /// <summary>
        /// Handle returned by LockInput in Initialize. OnRemove passes it back to UnlockInput, so
        /// it must be set before the popup is removed.
        /// </summary>
        private InputLockObject _lockObject;

        protected override void Initialize()
        {
            base.Initialize();

            AnalyticsManager.LogPopupOpened(MessagePopup.PopupType.PromotionStore, PopupTrigger.None, -1, string.Empty,
                string.Empty, -1, string.Empty);

            SubscribeToEvents();
            SetupView();
            LockInput();

            ReportSalesShow();
        }

        private void ReportSalesShow()
        {
            CkmClient.ReportSalesShown(PopupData.PremiumItem.SaleType);
        }

        private void SubscribeToEvents()
        {
            PopupView.CloseClicked += PopupViewOnCloseClicked;
            PopupView.PurchaseButtonPressed += PopupViewOnPurchaseButtonPressed;
            // Removing before adding keeps a single subscription even if this runs twice for the
            // same instance, since removing an absent handler does nothing.
            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnOnClosePopup;
            AndroidInputManager.OnClosePopup += AndroidInputManagerOnOnClosePopup;
        }

        /// <summary>
        /// Closes the popup and returns true to the Android close-popup event.
        /// </summary>
        private bool AndroidInputManagerOnOnClosePopup()
        {
            CloseView(PopupView);
            return true;
        }

        private void SetupView()
        {
            var shop = JellySingletonHolder<ShopManager, ShopManager>.Instance;
            string price = shop.GetFormattedPrice(PopupData.PremiumItem.ID);
            string currency = shop.GetCurrencyCode(PopupData.PremiumItem.ID);
            PopupView.SetupView(PopupData.MessageText, price, currency, PopupData.PremiumItem.Amount,
                PopupData.PremiumItem.Type);
        }

        private void LockInput()
        {
            _lockObject = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, name, "Triggered Promo Popup"));
        }

        private void PopupViewOnCloseClicked()
        {
            CloseView(PopupView);
        }

        private void PopupViewOnPurchaseButtonPressed()
        {
            var item = PopupData.PremiumItem;
            // The popup closes right after BuyItem is called, without waiting for any purchase
            // result. The PromotionStore trigger tags where the purchase came from.
            JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(item.ID, item.Type,
                InAppPurchase.PurchaseTriggerType.PromotionStore, string.Empty);
            CloseView(PopupView);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.PromotionStore, AnalyticsManager.ExtraData.Empty,
                PopupTrigger.None, -1, string.Empty, string.Empty, -1, string.Empty);
            InputManager.UnlockInput(_lockObject);
            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnOnClosePopup;
        }
    }
}
