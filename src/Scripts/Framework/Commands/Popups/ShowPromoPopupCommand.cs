/*
 * Shows a promotional popup. It fetches validation and display data for the requested popup serial
 * from the promo service, waits for the shop's billing to initialize when needed, downloads the
 * popup images, then hands everything to the popup manager. While loading, it holds an input lock,
 * shows a dark background with a loader and listens for background clicks, which cancel the load
 * once a server-configured delay has passed. Every failure handler logs an analytics reason and
 * ends in GeneralFailed, which tears down the loading screen, stops both coroutines, dispatches
 * FailedToLoadSignal and fails the command. On success it calls Release, whose override does the
 * same screen cleanup before the popup is shown.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.ScriptableObjectTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using strange.extensions.command.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Framework.Commands.Popups
{
    public class ShowPromoPopupCommand : Command
    {
        private const string LOG_PROMO_DATA_STRING_FORMAT = "Promotional popup show requested with type '{0}' and extra data '{1}'";

        private const string PROMO_POPUP_CONTENT_NULL = "Recived Promo popup: Content is null";

        private const string TIMEOUT_POPUP_STRING_FORMAT = "{0}, Timeout took: {1}ms";

        /// <summary>
        /// Used both as the longest wait for billing initialization in BillingAwaiter and as the
        /// second argument passed to the content Download coroutine.
        /// </summary>
        private const float STORE_INIT_TIMEOUT_SECONDS = 5f;
        private const string PROMO_POPUP_CLOSED_BY_USER_BEFOR_LOADING = "Promo popup closed by use before loading";

        // In case if reactOnTouchAfterSeconds is less than 0,
        // use 5 seconds time out by default.
        private const float DEFAULT_ENABLE_TOUCH_AFTER_SECONDS = 5;
        #region Analytics fail reasons
        // Fail reason RI_18539: Promo data is not valid
        private const string PROMO_POPUP_DATA_RECEIVED_INVALID_FAIL_REASON = "PromoDataInvalid";
        // Fail reason RI_18055: Promo popup backgrounds and buttons are failed to load from url
        private const string PROMO_POPUP_ASSETS_LOADING_FAILED_REASON = "PromoAssetsLoadingFailed";
        // Fail reason RI_18764: Billing plugin was not initialized in time or is unsupported on current platform
        private const string PROMO_POPUP_BILLING_INITIALIZATION_FAILED_REASON = "BillingInitializationFailed";
        // Fail reason RI_18764: Premium items that passed by promo popup are not found in billing manager
        private const string PROMO_POPUP_PREMIUM_ITEM_IS_MISSING_IN_BILLING = "PremiumItemMissing";
        // Fail reason RI_18974: User closed Promo popup before it's loading complete
        private const string PROMO_POPUP_DISMISSED_BY_USER = "DismissedByUser";
        #endregion // Analytics fail reasons

        /// <summary>
        /// Taken in Execute with InputMode.UGuiOnly and released in CleanUpScreen, which runs on
        /// success, on failure and on the early empty or tutorial exit.
        /// </summary>
        private InputLockObject _inputLock;
        /// <summary>
        /// Handles kept so GeneralFailed can stop a pending billing wait or image download; the
        /// download handle is assigned only after the billing check passes.
        /// </summary>
        private Coroutine _waitForBillingInitCoroutine;
        private Coroutine _loadPopupContentCoroutine;

        /// <summary>
        /// Moment before which background clicks are ignored, fixed in Execute as now plus
        /// ReactOnBackgroundTouchAfterSeconds; a server value of 3000 ms gives a 3-second grace
        /// period.
        /// </summary>
        private DateTime _startReactOnTouchDateTime;

        /// <summary>
        /// Maps the popup serial to the group label sent to analytics and put into PromoPopupData;
        /// only PopupA and PopupB have entries.
        /// </summary>
        private IDictionary<PromoPopupSerialNumberType, string> _popupSerialToGroupType = new Dictionary<PromoPopupSerialNumberType, string>
        {
            { PromoPopupSerialNumberType.PopupA, "A" },
            { PromoPopupSerialNumberType.PopupB, "B" }
        };

        /// <summary>
        /// Filled in by the StrangeIoC injector before Execute runs; ShowPromoPopupSignal carries
        /// the popup serial, trigger and nav-button flag for this request.
        /// </summary>
        [Inject] public IPromoService PromoService { get; set; }
        [Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public ICoroutineService CoroutineService { get; set; }
        [Inject] public BackgroundClickedSignal BackgroundClickedSignal { get; set; }
        [Inject] public FailedToLoadPromoPopup FailedToLoadSignal { get; set; }
        [Inject] public ILegacyInputManager InputManager { get; set; }
        [Inject] public ShowPromoPopupSignal ShowPromoPopupSignal { get; set; }

        /// <summary>
        /// Both are set in Execute and read later by every failure handler and by
        /// PopupContentLoaded.
        /// </summary>
        private PromotionalPopupData PromoData { get; set; }
        private PromoValidationData ValidationData { get; set; }
        /// <summary>
        /// Recomputed on each read from the current signal's popup serial.
        /// </summary>
        private string PopupGroupType => GetDisplayedPopupGroupType();

        public ShowPromoPopupCommand() { }

        public override void Execute()
        {
            // Keeps the command alive past Execute while the billing wait and image download run
            // asynchronously.
            Retain();

            // The click grace period is measured from command start, not from when the loading
            // background appears.
            _startReactOnTouchDateTime = DateTime.Now.AddSeconds(ReactOnBackgroundTouchAfterSeconds);

            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Promo Popup Input Lock", "Lock input during promo popup", false));

            ValidationData = PromoService.GetValidationDataForPopup(ShowPromoPopupSignal.PopupToShow);
            PromoData = PromoService.GetDataForPopup(ShowPromoPopupSignal.PopupToShow);

            // Empty data or an active tutorial is a silent skip: only the input lock is undone,
            // with no analytics event and no failed signal.
            if (ValidationData.PromoDataEmpty || ValidationData.IsInTutorial)
            {
                InputManager.UnlockInput(_inputLock);
                return;
            }

            if (!ValidationData.IsValid)
            {
                ValidationFailed(ValidationData);

                return;
            }

            ProcceedPromoData(ValidationData, PromoData);
        }

        public override void Release()
        {
            // Routing cleanup through Release means the success path drops the background-click
            // listener, unlocks input and hides the loader before the popup opens.
            CleanUpScreen();

            base.Release();
        }

        private string GetDisplayedPopupGroupType()
        {
            string displayedPopupGroupType = string.Empty;

            // TryGetValue writes default(string) to the out variable on a miss, so serials other
            // than PopupA and PopupB yield null, not the empty string set above.
            _popupSerialToGroupType.TryGetValue(ShowPromoPopupSignal.PopupToShow, out displayedPopupGroupType);

            return displayedPopupGroupType;
        }

        private void ValidationFailed(PromoValidationData validationData)
        {
            // Validation fails before ProcceedPromoData runs, so no island items have been
            // destroyed yet and no rebuild is needed here.
            AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, ShowPromoPopupSignal.Trigger, PROMO_POPUP_DATA_RECEIVED_INVALID_FAIL_REASON, PromoData.ExtraData, PopupGroupType);

            string message = validationData.GetErrorValidationString();

            Debugger.Log(message, Debugger.LogLevelType.Error);

            GeneralFailed();
        }

        private void InAppPromoFailed(bool isBillingInitialized, PromoValidationData validationData)
        {
            // The callback passes the billing state, so false means the wait timed out, while true
            // means billing was ready but IsBillingItemExists found no matching item.
            if (!isBillingInitialized)
            {
                AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, ShowPromoPopupSignal.Trigger, PROMO_POPUP_BILLING_INITIALIZATION_FAILED_REASON, PromoData.ExtraData, PopupGroupType);

                Debugger.Log("Promotional popup: Got InApp promo, but shop manager is not initialized. Package: " + validationData.PremiumItemId, Debugger.LogLevelType.Error);
            }
            else
            {
                AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, ShowPromoPopupSignal.Trigger, PROMO_POPUP_PREMIUM_ITEM_IS_MISSING_IN_BILLING, PromoData.ExtraData, PopupGroupType);

                Debugger.Log("Promotional popup: Got InApp promo, but Package" + validationData.PremiumItemId + " is missing in billing manager", Debugger.LogLevelType.Error);
            }

            GeneralFailed();
        }

        private void ContentLoadingFailed(PromoPopupContentData contentData)
        {
            AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, ShowPromoPopupSignal.Trigger, PROMO_POPUP_ASSETS_LOADING_FAILED_REASON, PromoData.ExtraData, PopupGroupType);

            // The configured loading timeout is only quoted in the trace entry; with 3000 the
            // entry ends in "Timeout took: 3000ms".
            int timeout_ms = LoginResponseContainer.LoginResponse.Variables.loading_popup_timeout_ms;
            var popupTimeoutError = String.Format(TIMEOUT_POPUP_STRING_FORMAT, PROMO_POPUP_CONTENT_NULL, timeout_ms);
            JellyServiceLocator.TraceLogManager.WriteEntry(popupTimeoutError, "Main");
            // ProcceedPromoData already destroyed the island items for this type, so a failed load
            // rebuilds the island.
            if (PromoData.PromotionalPopupType == PromotionalPopupType.RebuildIsland)
            {
                RebuildIsland();
            }
            // No-button content has no button texture to report, so only the content image goes
            // into the log.
            if (contentData.NoButton)
            {
                Debugger.Log("Promo popup: Content loading failed. Content Image: " + contentData.ContentImageTexture, Debugger.LogLevelType.Error);
            }
            else
            {
                Debugger.Log("Promo popup: Content loading failed. Content Image: " + contentData.ContentImageTexture + ", Button Image: " + contentData.ButtonImageTexture, Debugger.LogLevelType.Error);
            }

            GeneralFailed();
        }

        private void RebuildIsland()
        {
            // Transitions to the player's island view and rebuilds the island in the transition's
            // completion callback, started through JellyServiceLocator.CoroutineService.
            JellyServiceLocator.CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView,
                                                                                   TransitionManager.TransitionTrigger.None, () =>
                                                                                   {
                JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.Rebuild();
            }));
        }

        private void CanceledByUserFailed()
        {
            // Reached only from OnBackgroundClicked after the grace period, and that listener
            // exists only while the loading background is shown.
            AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, ShowPromoPopupSignal.Trigger, PROMO_POPUP_DISMISSED_BY_USER, PromoData.ExtraData, PopupGroupType);

            JellyServiceLocator.TraceLogManager.WriteEntry(PROMO_POPUP_CLOSED_BY_USER_BEFOR_LOADING, "Main");
            // Same reason as in ContentLoadingFailed: the island was emptied before loading began.
            if (PromoData.PromotionalPopupType == PromotionalPopupType.RebuildIsland)
            {
                RebuildIsland();
            }

            GeneralFailed();
        }

        private void GeneralFailed()
        {
            // Asks the GUI manager to show its queued popups, since this promo will not be
            // displayed.
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowQueuedPopups();

            CleanUpScreen();
            // Unlike Release, failure also hides the dark background, since no promo popup will
            // take its place.
            PopupManager.HideBackground();

            // Stops whichever async step is still pending so a late billing callback or download
            // result cannot run after failure.
            CoroutineService.StopCoroutine(_waitForBillingInitCoroutine);
            CoroutineService.StopCoroutine(_loadPopupContentCoroutine);

            // Listeners receive the serial of the popup that failed.
            FailedToLoadSignal.Dispatch(ShowPromoPopupSignal.PopupToShow);

            Fail();
        }

        private void CleanUpScreen()
        {
            // Undoes what Execute and DisplayLoadingBackground set up, except the background
            // itself, which only GeneralFailed hides.
            BackgroundClickedSignal.RemoveListener(OnBackgroundClicked);

            InputManager.UnlockInput(_inputLock);
            PopupManager.HideLoader();
        }

        private void ProcceedPromoData(PromoValidationData validationData, global::Assets.Scripts.Web_Service.ServerObjects.PromotionalPopupData promoData)
        {
            // Clearing the island up front means later failures for this type must rebuild it,
            // which ContentLoadingFailed and CanceledByUserFailed do.
            if (promoData.PromotionalPopupType == PromotionalPopupType.RebuildIsland)
            {
                JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.DestroyAllItems();
            }

            // Only these two purchase types depend on store products, so only they wait for
            // billing.
            bool waitForBillingInitialization = promoData.PromotionalPopupType == PromotionalPopupType.InAppPurchase || promoData.PromotionalPopupType == PromotionalPopupType.SpecialBundleSale;

            if (waitForBillingInitialization)
            {
                WaitForBillingInitialized(initialized =>
                {
                    // Short-circuits so the shop's product tables are queried only once billing
                    // reports initialized.
                    bool isBillingItemExists = initialized && IsBillingItemExists(validationData.PremiumItemId);

                    if (!isBillingItemExists)
                    {
                        InAppPromoFailed(initialized, validationData);
                        return;
                    }

                    // The loading background and click listener appear only after the billing
                    // check, so a background click cannot cancel during the billing wait.
                    DisplayLoadingBackground();
                    _loadPopupContentCoroutine = ContinueLoadPopupContent(promoData, PopupContentLoaded);
                });
            }
            else
            {
                DisplayLoadingBackground();
                _loadPopupContentCoroutine = ContinueLoadPopupContent(promoData, PopupContentLoaded);
            }
        }

        private bool IsBillingItemExists(string premiumItemId)
        {
            // The item must be present both in PremiumItems and in ShopProductsDic; a match in
            // only one counts as missing.
            var isBillingItemExists = JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems.ContainsKey(premiumItemId) && JellySingletonHolder<ShopManager, ShopManager>.Instance.ShopProductsDic.ContainsKey(premiumItemId);

            return isBillingItemExists;
        }

        private void PopupContentLoaded(bool isSuccessfullyLoaded, PromoPopupContentData popupData)
        {
            if (!isSuccessfullyLoaded)
            {
                ContentLoadingFailed(popupData);

                return;
            }

            // Release runs before the popup is shown, so input is unlocked and the loader hidden
            // first, while the dark background stays in place.
            Release();
            DisplayPromoPopup(PromoData, popupData, ValidationData);
        }

        private void DisplayLoadingBackground()
        {
            PopupManager.ShowBackground(StrangeUguiDarkBackgrounds.BackgroundType.PromoPopupBackground, true, false);
            PopupManager.ShowLoader();

            BackgroundClickedSignal.AddListener(OnBackgroundClicked);
        }

        private Coroutine ContinueLoadPopupContent(PromotionalPopupData promoData, Action<bool, PromoPopupContentData> callback)
        {
            PromoPopupContentData popupContent = null;
            // No-button promos and in-app promos with UseDynamicIAPButton set download only the
            // content image; every other type also fetches the action button image.
            if (promoData.PromotionalPopupType == PromotionalPopupType.NoButton)
            {
                popupContent = PromoPopupContentData.CreateNoButton(CoroutineService, promoData.ContentImageURL);
            }
            else if (promoData.PromotionalPopupType == PromotionalPopupType.InAppPurchase && promoData.UseDynamicIAPButton)
            {
                popupContent = PromoPopupContentData.CreateNoButton(CoroutineService, promoData.ContentImageURL);
            }
            else
            {
                popupContent = PromoPopupContentData.CreateWithButton(CoroutineService, promoData.ContentImageURL, promoData.ActionButtonImageURL);
            }

            // Download receives PopupContentLoaded as its callback, which takes a success flag and
            // the content object.
            return CoroutineService.StartCoroutine(popupContent.Download(callback, STORE_INIT_TIMEOUT_SECONDS));
        }

        private void DisplayPromoPopup(PromotionalPopupData promoData, PromoPopupContentData popupContent, PromoValidationData validationData)
        {
            // Combines the signal's serial and flags, the downloaded textures, the validated
            // premium item id and the server layout and pricing fields into one payload for the
            // popup manager.
            PromoPopupData data = new PromoPopupData()
            {
                PopupSerialNumber = ShowPromoPopupSignal.PopupToShow,
                PopupGroupType = PopupGroupType,
                TriggeredByNavButton = ShowPromoPopupSignal.TriggeredByNavButon,
                ButtonImageTexture = popupContent.ButtonImageTexture,
                ContentImageTexture = popupContent.ContentImageTexture,

                PopupType = promoData.PromotionalPopupType,
                RequestedBackground = ImageBackgroundTypeFromPromotionalBackgroundType(promoData.BackgroundType),

                PremiumItemId = validationData.PremiumItemId, // save premium item id only if validation passed

                PromotionId = promoData.PromotionId,

                DefaultButtonColorHex = promoData.ButtonColorHex,
                DiscountColorHex = promoData.DiscountColorHex,
                ShowDiscountAmount = promoData.ShowDiscountAmount,
                ShowOldPrice = promoData.ShowOldPrice,

                CloseButtonOffsetX = promoData.CloseButtonOffsetX,
                CloseButtonOffsetY = promoData.CloseButtonOffsetY,
                ButtonOffsetX = promoData.ButtonOffsetX,
                ButtonOffsetY = promoData.ButtonOffsetY,
                ContentImageCenterOffsetX = promoData.CenterPopupOffsetX,
                ContentImageCenterOffsetY = promoData.CenterPopupOffsetY,
                ExtraData = promoData.ExtraData,

                PremiumItemType = promoData.PremiumItemType,
                AppleIapItemIdsRestriction = promoData.AppleIAPItemIDsRestriction,
                GoogleIapItemIdsRestriction = promoData.GoogleIAPItemIDsRestriction,
                UseDynamicIapButton = promoData.UseDynamicIAPButton
            };

            // Bundle fields keep their defaults when the promo carries no bundle offer.
            if (promoData.PromoPopupBundleOffer != null)
            {
                data.BundleItems = promoData.PromoPopupBundleOffer.BundleItems;
                data.PromoPopupBundlePriceTier = promoData.PromoPopupBundleOffer.PriceTier;
                data.IsOneTimeOffer = promoData.PromoPopupBundleOffer.IsOneTimeOffer;
            }

            // The loading background is still up at this point, because Release does not hide it.
            data.DontWaitForPreviousBackgroundHide = true;

            PopupManager.ShowPopup(PopupNamesType.Promo, data);
        }

        private void WaitForBillingInitialized(Action<bool> callback)
        {
            _waitForBillingInitCoroutine = CoroutineService.StartCoroutine(BillingAwaiter(callback));
        }

        private IEnumerator BillingAwaiter(Action<bool> callback)
        {
            // Uses unscaled time so a paused or slowed time scale does not stretch the wait; a
            // wait started at 10.0 s gives up at 15.0 s.
            float timeoutTime = Time.unscaledTime + STORE_INIT_TIMEOUT_SECONDS;
            // Checking before the loop lets an already initialized shop report true without
            // waiting a frame.
            var initialized = JellySingletonHolder<ShopManager, ShopManager>.Instance.IsInit;

            while (timeoutTime > Time.unscaledTime && !initialized)
            {
                yield return null;
                initialized = JellySingletonHolder<ShopManager, ShopManager>.Instance.IsInit;
            }

            callback.SafeInvoke(initialized);
        }

        private void OnBackgroundClicked(StrangeUguiDarkBackgrounds.BackgroundType backgroundType)
        {
            // Clicks inside the grace period do nothing, so the loader cannot be dismissed
            // straight away.
            if (DateTime.Now < _startReactOnTouchDateTime)
            {
                return;
            }

            CanceledByUserFailed();
        }

        private float ReactOnBackgroundTouchAfterSeconds
        {
            get
            {
                // A missing login response or a non-positive timeout gives 5 seconds; otherwise
                // milliseconds are converted, so 2500 becomes 2.5 seconds.
                if (LoginResponseContainer.LoginResponse == null || LoginResponseContainer.LoginResponse.Variables.loading_popup_timeout_ms <= 0)
                {
                    return DEFAULT_ENABLE_TOUCH_AFTER_SECONDS;
                }

                return LoginResponseContainer.LoginResponse.Variables.loading_popup_timeout_ms / 1000f;
            }
        }

        private PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType ImageBackgroundTypeFromPromotionalBackgroundType(PromotionalBackgroundType promotionalBackgroundType)
        {
            // Gray maps to the promo background, and any value not listed falls through to that
            // same promo background.
            switch (promotionalBackgroundType)
            {
                case PromotionalBackgroundType.Black:
                    return PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType.Black;
                case PromotionalBackgroundType.Gray:
                    return PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType.PromoPopupBackground;
                case PromotionalBackgroundType.Transparent:
                    return PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType.Transparent;
            }

            return PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType.PromoPopupBackground;
        }
    }
}
