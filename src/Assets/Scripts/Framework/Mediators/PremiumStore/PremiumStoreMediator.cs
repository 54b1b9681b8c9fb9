/*
 * Runs the premium store screen. OnRegister wires the view's special-offer button, the event bus,
 * the GUIManager purchase-success event and the chest-animation end event, and sets the top bar's
 * shop timer from the login response. OnEnabled fills the status bar from the slot machine and
 * CkmClient player image and configures the special-offer section. Premium item clicks buy through
 * ShopManager, and a cancelled purchase may show a triggered promotion. When the special-offer
 * chest animation ends, the claimed amounts are animated, and after a delay the store either
 * refreshes itself for a one-time offer or reports the sequence end. Close locks all input until
 * the view's hide coroutine finishes.
 */
using System.Collections;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Views.PremiumStore;
using PirateKings.Assets.Scripts.GUI;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;
using PirateKings.InAppPurchase;
using PirateKings.Input;
using PirateKings.Managers;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Mediators.PremiumStore
{
    public class PremiumStoreMediator : Mediator
    {
        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        [Inject]
        public PremiumStoreView View { get; set; }

        [Inject]
        public PurchaseSpecialOfferBundleSignal PurcahseSpecialOfferSignal { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public IPirateKingsGameplayEventBus GameplayEventBus { get; set; }

        [Inject]
        public IPirateKingsAnimationsEventBus AnimationEvents { get; set; }

        [Inject]
        public ISpecialOfferBundleDataManager SpecialOfferBundleManager { get; set; }

        [Inject]
        public SlotMachine SlotMachine { get; set; }

        [Inject]
        public CKMClient CkmClient { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public IPromoService PromoService { get; set; }

        /// <summary>
        /// Seconds between starting the claim animations and the follow-up step in
        /// OnSpecialOfferChestAnimationEnd.
        /// </summary>
        private const float UPDATE_STATUS_BAR_ANIMATION_DELAY = 1.5f;

        /// <summary>
        /// Taken in Close with InputMode.None and released at the end of CloseView once the view
        /// has hidden.
        /// </summary>
        private InputLockObject _inputLock;

        public PremiumStoreMediator()
        {

        }
       
        public override void OnRegister()
        {
            base.OnRegister();
            SubscribeToViewEvents();
            
            // Added here and removed in OnRemove; unlike the neighbouring subscriptions there is
            // no removal first.
            GameplayEventBus.PremiumItemClicked += OnPremiumItemClicked;
            // Any successful purchase reported by GUIManager closes the store through
            // OnSuccessfulIAP.
            JellySingletonHolder<GUIManager, GUIManager>.Instance.OnSuccessfulIAP += OnSuccessfulIAP;
            AnimationEvents.SpecialOfferChestAnimationEnd -= OnSpecialOfferChestAnimationEnd;
            AnimationEvents.SpecialOfferChestAnimationEnd += OnSpecialOfferChestAnimationEnd;
            SetShopTimer();
        }

        private void OnSuccessfulIAP(InAppPurchaseResponse response)
        {
            Close();
        }
        
        private void SetShopTimer()
        {
            // Timer visibility and remaining seconds both come from the stored login response.
            if (LoginResponseContainer.LoginResponse.IsPremiumStoreTimerVisible)
            {
                TopWoodBar.ShopTimer.Initialize(LoginResponseContainer.LoginResponse.RemainingSaleSecondsV34, false);
                TopWoodBar.ShopTimer.Show();                
            }
            else
            {
                TopWoodBar.ShopTimer.Hide();
            }
        }

        public override void OnRemove()
        {
            base.OnRemove();
            UnsubscribeFromViewEvents();          
            GameplayEventBus.PremiumItemClicked -= OnPremiumItemClicked;
            AnimationEvents.SpecialOfferChestAnimationEnd -= OnSpecialOfferChestAnimationEnd;
            // Removal from the GUIManager event happens only when the singleton instance still
            // exists.
            if (JellySingletonHolder<GUIManager, GUIManager>.Instance != null)
            {
                JellySingletonHolder<GUIManager, GUIManager>.Instance.OnSuccessfulIAP -= OnSuccessfulIAP;
            }
        }

        private void OnSpecialOfferChestAnimationEnd()
        {
            UpdateStatusBar();
            // After the delay the animated text layer order is restored. A one-time offer then
            // hides the view, rebuilds the special-offer section and shows it again, and only then
            // reports the sequence end, which is passed in as the callback. Any other offer
            // reports the end at once.
            CoroutineService.WaitFor(() =>
            {
                View.PlayerStatusBar.ResetAnimatedTextLayerOrder();
                if (SpecialOfferBundleManager.IsOneTimeOffer)
                {
                    CoroutineService.StartCoroutine(ReopenAfterOneTimeOfferBought(AnimationEvents.ReportSpecialOfferAnimationSequenceEnd));
                }
                else
                {
                    AnimationEvents.ReportSpecialOfferAnimationSequenceEnd();
                }
            }, UPDATE_STATUS_BAR_ANIMATION_DELAY);
        }

        private void UpdateStatusBar()
        {
            // Each bundle item plays the animation for its resource type, with non-cash amounts
            // cast to int; e.g. an item of Spins with amount 25 plays PlaySpinsClaimed(25).
            // Resource types other than the four listed get no animation.
            var providedItems = SpecialOfferBundleManager.BundleItems;
            foreach (var item in providedItems)
            {
                switch (item.Valuable)
                {
                    case PlayerResourceType.Cash:
                        View.PlayerStatusBar.PlayCashClaimed(item.Amount);
                        break;
                    case PlayerResourceType.Spins:
                        View.PlayerStatusBar.PlaySpinsClaimed((int)item.Amount);
                        break;
                    case PlayerResourceType.Shield:
                        View.PlayerStatusBar.ShowShieldClaimed((int)item.Amount, null);
                        break;
                    case PlayerResourceType.SlotMachineCoin:
                        View.PlayerStatusBar.PlayDailyCoinClaimed((int)item.Amount);
                        break;
                }
            }
        }

        /// <summary>
        /// Remove-then-add keeps a single subscription.
        /// </summary>
        private void SubscribeToViewEvents()
        {
            View.SpecialOfferPurchaseButtonClick -= OnPurhaseSpecialOfferButtonClick;
            View.SpecialOfferPurchaseButtonClick += OnPurhaseSpecialOfferButtonClick;
        }
        
        private void UnsubscribeFromViewEvents()
        {
            View.SpecialOfferPurchaseButtonClick -= OnPurhaseSpecialOfferButtonClick;
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            // The ribbon handler is tied to the enabled state and detached again in OnDisabled.
            TopWoodBar.RibbonButtonClicked += OnWoodBarRibbonClicked;
            UpdateStatusBarInfo();
            ProcceedSpecialOfferData();
        }

        /// <summary>
        /// The view ends in no-bundle mode in four cases: a one-time offer already bought, invalid
        /// or missing data, a banner without a loaded image, or a non-banner offer whose PackageId
        /// is not a ShopManager premium item. In that last case the view is first set to bundle
        /// mode and then switched back.
        /// </summary>
        private void ProcceedSpecialOfferData()
        {
            var serviceLocator = JellyServiceLocator.SpecialOfferBundleBundleDataManager;
            var hasValidData = serviceLocator.HasSpecialOffer && serviceLocator.IsBundleDataValid;
            // True only when the data is valid, the offer is one-time, and it has already been
            // bought.
            var hasOneTimeOffer = hasValidData && serviceLocator.IsOneTimeOffer && serviceLocator.IsOneTimeOfferBought;
            if (hasOneTimeOffer)
            {
                Debugger.Log("Special Offer: Wont'f be shown, was already purchased in this session");
                View.SetNoBundleMode();
                return;
            }

            if (hasValidData)
            {
                if (serviceLocator.IsBanner && !serviceLocator.IsImageLoaded)
                {
                    Debugger.Log("Special Offer: IsBanner==true, image wasn't loaded");
                    View.SetNoBundleMode();
                    return;
                }
                View.SetWithBundleMode();
                // A loaded image is shown directly; otherwise a fallback layout is built from the
                // one-time flag and the bundle items.
                if (serviceLocator.IsImageLoaded)
                {
                    View.DisableFallbackLayouts();
                    View.SetBundleImage(serviceLocator.ImageSprite);
                }
                else
                {
                    View.EnableFallbackLayouts();
                    View.SetBundleFallbackImage();
                    View.ConfigureFallbackLayout(serviceLocator.IsOneTimeOffer, serviceLocator.BundleItems);
                }

                // Only non-banner offers get a purchase button, so they need a matching premium
                // item for price and currency.
                if (!serviceLocator.IsBanner)
                {
                    if (!JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems.ContainsKey(serviceLocator.PackageId))
                    {
                        Debugger.Log("Special Offer: Has no such premium item");
                        View.SetNoBundleMode();
                        return;
                    }

                    // Custom button colours are used only when both nullable colours are present;
                    // otherwise the defaults apply.
                    var hasCorrectButtonColors = serviceLocator.LightestButtonColor != null &&
                                                 serviceLocator.DarkestButtonColor != null;
                    if (hasCorrectButtonColors)
                    {
                        View.ConfigurePurchaseButtonColors(serviceLocator.LightestButtonColor.Value,
                            serviceLocator.DarkestButtonColor.Value, Color.black);
                    }
                    else
                    {
                        View.ConfigurePurchaseButtonDefaultColors();
                    }

                    var item = JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems[serviceLocator.PackageId];
                    var currencyCode = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetCurrencyCode(item.ID);
                    var formattedPrice = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetFormattedPrice(item.ID);
                    View.SetPurchaseButtonData(formattedPrice, currencyCode);

                    // Time-limited offers show a countdown starting from
                    // CalculateRemainingTimeSeconds; others show no timer.
                    if (serviceLocator.IsTimeLimited)
                    {
                        View.SetTimerMode(serviceLocator.CalculateRemainingTimeSeconds());
                    }
                    else
                    {
                        View.SetNoTimerMode();
                    }
                    View.TurnOnBannerButton();
                }
                else
                {
                    // Banner offers show the image only, with the banner button turned off.
                    View.TurnOffBannerButton();
                    View.ConfigureBannerOnly();
                }

            }
            else
            {
                Debugger.Log("Special Offer: Won't show: HasSpecialOffer=" + serviceLocator.HasSpecialOffer + ", IsValid: " + serviceLocator.IsBundleDataValid);
                View.SetNoBundleMode();
            }
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            TopWoodBar.RibbonButtonClicked -= OnWoodBarRibbonClicked;
        }

        private void OnWoodBarRibbonClicked()
        {
            // The store is closed first; the store-closed promotion is considered only when the
            // promo service has nothing queued.
            Close();
            if (!PromoService.HasQueuedActions)
            {
                ShowTriggeredPromotionStoreClosedIfPossible();
            }
        }

        private void ShowTriggeredPromotionStoreClosedIfPossible()
        {
            TriggeredSalePremiumItem storeNonPurchaseItem = LoginResponseContainer.LoginResponse.StoreNonPurchaseItem;
            if (storeNonPurchaseItem == null || storeNonPurchaseItem.PremiumItem == null)
            {
                // Null is very expected here.
                return;
            }

            // The item is cleared from the login response before the popup is shown, so each
            // stored item produces the popup at most once.
            LoginResponseContainer.LoginResponse.StoreNonPurchaseItem = null;
            string popupMessageID = LoginResponseContainer.LoginResponse.Variables.out_of_store_msg;
            TriggeredPromoPopupData promoPopupData =
                new TriggeredPromoPopupData(storeNonPurchaseItem.PremiumItem, popupMessageID);
            PopupManager.ShowPopup(PopupNamesType.TriggeredPromotion, promoPopupData);
        }

        private void Close()
        {
            // Close resets the text layers, blocks all input, starts the hide coroutine and logs
            // the close straight away, without waiting for the hide to finish.
            View.PlayerStatusBar.ResetAnimatedTextLayerOrder();
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None, "Premium Store",
                            "Premium Store Closing"));
            CoroutineService.StartCoroutine(CloseView());
            AnalyticsManager.LogStoreClose();
        }

        private void UpdateStatusBarInfo() 
        {
            var dailyCoins = SlotMachine.CoinCount;
            var latestPlayerImage = CkmClient.LatestPlayerImage;
            var cashValue = latestPlayerImage.Cash;
            var spinsValue = latestPlayerImage.Spins;
            var shieldsValue = latestPlayerImage.Shields;

            View.InitializeStatusBar(cashValue, spinsValue, dailyCoins, shieldsValue);
        }

        private IEnumerator ReopenAfterOneTimeOfferBought(System.Action callback)
        {
            // The offer data is re-read while the view is hidden, so it reappears in its updated
            // state before the callback runs.
            yield return CoroutineService.StartCoroutine(View.Hide());
            ProcceedSpecialOfferData();
            yield return CoroutineService.StartCoroutine(View.Show());
            callback.SafeInvoke();
        }

        private IEnumerator CloseView()
        {
            // The wood bar's close is started but not awaited; only the view's Hide decides when
            // input is unlocked.
            CoroutineService.StartCoroutine(TopWoodBar.Close(string.Empty));
            yield return CoroutineService.StartCoroutine(View.Hide());
            InputManager.UnlockInput(_inputLock);
        }

        private void OnPurhaseSpecialOfferButtonClick()
        {
            PurcahseSpecialOfferSignal.Dispatch();
        }

        private void OnPremiumItemClicked(PremiumItem item)
        {
            // The purchase result arrives in OnPurchaseResponse.
            JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(item.ID, item.Type,
                PurchaseTriggerType.Store, string.Empty, OnPurchaseResponse, true);
        }

        private void OnPurchaseResponse(InAppPurchaseResponse response)
        {
            // A cancelled purchase may show the native-store promotion; every other result,
            // success or error, goes to GUIManager.
            if (response.ErrorCode == ErrorCodeType.PurchaseCancelled)
            {
                ShowTriggeredPromotionNativeStoreClosedIfPossible();
            }
            else
            {
                JellySingletonHolder<GUIManager, GUIManager>.Instance.OnPurchaseResponse(response);
            }
        }

        private void ShowTriggeredPromotionNativeStoreClosedIfPossible()
        {
            TriggeredSalePremiumItem nativeNonPurchaseItem = LoginResponseContainer.LoginResponse.NativeNonPurchaseItem;
            if (nativeNonPurchaseItem == null || nativeNonPurchaseItem.PremiumItem == null)
            {
                // Null is very expected here.
                return;
            }

            // Cleared before showing, as in the store-closed case, but using the native-store
            // message id.
            LoginResponseContainer.LoginResponse.NativeNonPurchaseItem = null;
            string popupMessageID = LoginResponseContainer.LoginResponse.Variables.out_of_native_store_msg;
            TriggeredPromoPopupData promoPopupData =
                new TriggeredPromoPopupData(nativeNonPurchaseItem.PremiumItem, popupMessageID);
            PopupManager.ShowPopup(PopupNamesType.TriggeredPromotion, promoPopupData);
        }
    }
}
