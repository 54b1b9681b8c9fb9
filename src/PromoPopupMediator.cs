/*
 * Drives a promotional popup. Initialize locks input to UGUI only, configures and positions the
 * view from PopupData, shows it, reports the display to the promo service, then logs the opening
 * and records the shown time. View elements stay disabled until the view raises PopupShow. The
 * action button closes the popup for most types and always dispatches a click signal carrying the
 * popup data and shown time. Close requests log the close, and for RebuildIsland also dispatch the
 * click signal. Remove releases the input lock and detaches the view handlers.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views;
using UnityEngine;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel.Extensions;
using PirateKings.Input;

namespace PirateKings.Framework.Mediators
{
    public class PromoPopupMediator : BasePopupMediator<PromoPopupData>
    {
        /// <summary>
        /// Format used for the discount badge text, so a discount amount of 20 becomes "20%".
        /// </summary>
        private const string PERCENTAGE_FORMAT = "{0}%";

        [Inject] public ILegacyInputManager InputManager { get; set; }
        [Inject] public IPromoService PromoService { get; set; }
        [Inject] public PromoPopupView View { get; set; }
        [Inject] public PromoPopupButtonClickSignal ClickedSignal { get; set; }
        [Inject] public ShowPromoPopupSignal ShowPromoPopupSignal { get; set; }

        /// <summary>
        /// Handle returned by the input manager; Remove passes it back to release the lock taken in
        /// Initialize.
        /// </summary>
        private InputLockObject _inputLock;
        /// <summary>
        /// Set from Time.time when the opening is logged. Both the click data and the close
        /// duration read it.
        /// </summary>
        private float _popupShownAtTime;

        protected override void Initialize()
        {
            // Input is locked before the view is built and is held until Remove unlocks it.
            LockInput();

            // Elements stay disabled from here until the view raises PopupShow and
            // OnPromoPopupShown enables them.
            View.DisableViewElements();
            SubscribeOnViewEvents();
            InitializePromoPopupView();
            PositionPopupElements();
            DisplayPromoPopup();

            PromoService.ReportPopupSuccessfullyDisplayed(PopupData.TriggeredByNavButton);

            // Runs after Show, so the recorded shown time marks when the popup was displayed.
            LogPromoPopupOpened();
        }

        protected override void Remove()
        {
            UnlockInput();
            UnsubscribeFromViewEvents();
        }

        private void SubscribeOnViewEvents()
        {
            // Removing each handler before adding it keeps a handler from being attached twice if
            // this runs more than once.
            View.PopupShow -= OnPromoPopupShown;
            View.PopupShow += OnPromoPopupShown;

            View.CloseClicked -= CloseButtonClicked;
            View.CloseClicked += CloseButtonClicked;

            View.ButtonClick -= ButtonClicked;
            View.ButtonClick += ButtonClicked;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.PopupShow -= OnPromoPopupShown;
            View.CloseClicked -= CloseButtonClicked;
            View.ButtonClick -= ButtonClicked;
        }

        private void OnPromoPopupShown()
        {
            View.EnableViewElements();
        }

        protected override void ClosePopupRequested()
        {
            // An external close request takes the same path as the close button, including showing
            // queued popups and logging a close-button action.
            CloseButtonClicked();
        }

        private void CloseButtonClicked()
        {
            GUIManager.Instance.ShowQueuedPopups();
            ClosePromoPopup(false);
        }

        private void ButtonClicked()
        {
            // For FacebookFriendsPermission the popup stays open. In every case the click signal
            // is dispatched, after any close.
            var shouldBeClosed = ShouldPopupBeClosed(PopupData.PopupType);
            
            if (shouldBeClosed)
            {
                ClosePromoPopup(true);
            }

            DispatchClickSignal();
        }

        private void DispatchClickSignal()
        {
            var clickData = new PromoPopupClickData()
            {
                PopupSerialNumber = PopupData.PopupSerialNumber,
                PopupGroupType = PopupData.PopupGroupType,
                PopupType = PopupData.PopupType,
                PremiumItemId = PopupData.PremiumItemId,
                ExtraData = PopupData.ExtraData,
                PromotionId = PopupData.PromotionId,
                AppleIapItemIdsRestriction = PopupData.AppleIapItemIdsRestriction,
                GoogleIapItemIdsRestriction = PopupData.GoogleIapItemIdsRestriction,
                ShownAtTime = _popupShownAtTime,
                BundleItems = PopupData.BundleItems,
                PromoPopupBundlePriceTier = PopupData.PromoPopupBundlePriceTier,
                IsOneTimeOffer = PopupData.IsOneTimeOffer,
            };
            
            ClickedSignal.Dispatch(clickData);
        }

        private bool ShouldPopupBeClosed(PromotionalPopupType promoPopupType)
        {
            return promoPopupType != PromotionalPopupType.FacebookFriendsPermission;
        }

        private void LogPromoPopupOpened()
        {
            _popupShownAtTime = Time.time;
            
            AnalyticsManager.LogPromoPopupOpened(
                PopupData.PromotionId,
                PopupData.PopupType,
                ShowPromoPopupSignal.Trigger,
                PopupData.ExtraData,
                PopupData.PopupGroupType
            );
        }

        private void LogPromoPopupClosed(bool closedByActionButton)
        {
            var actionTakenType = closedByActionButton
                ? PromoPopupActionTakenType.ActionButton
                : PromoPopupActionTakenType.CloseButton;

            AnalyticsManager.LogPromoPopupClosed(
                PopupData.PromotionId,
                PopupData.PopupType,
                ShowPromoPopupSignal.Trigger,
                actionTakenType,
                Time.time - _popupShownAtTime,
                PopupData.ExtraData,
                PopupData.PopupGroupType
            );
        }

        private void ClosePromoPopup(bool closedByActionButton)
        {
            LogPromoPopupClosed(closedByActionButton);

            // A RebuildIsland popup closed without the action button still dispatches the same
            // click data.
            if (!closedByActionButton && PopupData.PopupType == PromotionalPopupType.RebuildIsland)
            {
                DispatchClickSignal();
            }

            CloseView(View);
        }

        private bool OnPopupCloseRequested()
        {
            ClosePromoPopup(false);
            return true;
        }

        private void LockInput()
        {
            var request = new InputLockRequest(
                InputMode.UGuiOnly,
                "Exit Popup Lock",
                reason: "Lock input during popup",
                false
                );
            // The request limits input to UGuiOnly while the popup is up.
            _inputLock = InputManager.LockInput(request);
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }

        private void InitializePromoPopupView()
        {
            View.SetContentImage(PopupData.ContentImageTexture);
            
            // The dynamic price button needs both the InAppPurchase type and UseDynamicIapButton.
            // An InAppPurchase popup without the flag falls through to the custom image button,
            // and only NoButton hides the button.
            var isInAppPurchase = PopupData.PopupType == PromotionalPopupType.InAppPurchase && PopupData.UseDynamicIapButton;
            if (isInAppPurchase)
            {
                DisplayDynamicDiscountButton();
            }
            else if (PopupData.PopupType != PromotionalPopupType.NoButton)
            {
                DisplayCustomImageButton();
            }
            else
            {
                View.SwitchNoButtonMode();
            }
        }

        private void DisplayDynamicDiscountButton()
        {
            var itemId = PopupData.PremiumItemId;
            var inAppPurchaseDefaultColor = PopupData.DefaultButtonColorHex.ToRgbColor();
            var numberText = ShopManager.Instance.GetFormattedPrice(itemId);
            var currencyText = ShopManager.Instance.GetCurrencyCode(itemId);

            View.DisplayDynamicButton(inAppPurchaseDefaultColor, numberText, currencyText);

            // The discount badge needs the item to exist in PremiumItems, which also keeps the
            // indexer below from failing on a missing key.
            var hasDiscount = ShopManager.Instance.PremiumItems.ContainsKey(itemId) && PopupData.ShowDiscountAmount;
            if (hasDiscount)
            {
                var premiumItem = ShopManager.Instance.PremiumItems[itemId];

                var inAppPurchaseDiscountColor = PopupData.DiscountColorHex.ToRgbColor();
                var discountText = string.Format(PERCENTAGE_FORMAT, premiumItem.ItemDiscountAmount);

                View.DisplayDiscountImage(inAppPurchaseDiscountColor, discountText);

                var discount = premiumItem.ItemDiscountAmount;
                // The old price is shown only for a positive discount. A zero discount still shows
                // the "0%" badge above.
                if (PopupData.ShowDiscountAmount && discount > 0)
                {
                    float postDiscountPrice, priceResult;
                    // The return value is ignored, so price text that does not parse leaves
                    // postDiscountPrice at 0.
                    float.TryParse(numberText, out postDiscountPrice);
                    // Converts the percentage to a fraction, so a discount of 20 becomes 0.2.
                    var discountDouble = premiumItem.ItemDiscountAmount / 100F;

                    priceResult = MathUtil.GetPricePreDiscount(postDiscountPrice, discountDouble);
                    // The result is formatted with two decimals, for example 12.5 becomes "12.50".
                    View.SetOldPrice(priceResult.ToString("F2"));
                }
            }
        }

        private void DisplayCustomImageButton()
        {
            View.DisplayCustomImageButton(PopupData.ButtonImageTexture);
        }

        private void DisplayPromoPopup()
        {
            View.Show();
        }

        private void PositionPopupElements()
        {
            // Each element gets its own X and Y offset from PopupData, and the view applies the
            // three positions in one call.
            var closeButtonPosition = new Vector2(PopupData.CloseButtonOffsetX, PopupData.CloseButtonOffsetY);
            var buttonPosition = new Vector2(PopupData.ButtonOffsetX, PopupData.ButtonOffsetY);
            var contentImagePosition = new Vector2(PopupData.ContentImageCenterOffsetX, PopupData.ContentImageCenterOffsetY);

            View.PositionPopupElements(closeButtonPosition, buttonPosition, contentImagePosition);
        }
    }
}
