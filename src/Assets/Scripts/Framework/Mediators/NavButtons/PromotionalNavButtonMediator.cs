/*
 * Drives a promotional navigation button from the promo service's navigation icon data. On
 * registration it hooks gameplay, menu, wheel and view events, then runs the Setup coroutine
 * either at once or when the promo service reports it is initialized. Setup validates the data,
 * fetches the icon texture through the file cache with a time limit, picks a timer by promotion
 * type, and raises Initialized with the outcome; invalid data destroys the view instead. The
 * _isInitializedAndValid flag gates ShowView and HideView, so show or hide events that arrive
 * before Setup succeeds change nothing. Clicks are routed by promotion type, and OnRemove removes
 * each handler added here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.Views.NavButtons;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Services;
using strange.extensions.mediation.impl;
using Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.GUI.MainMenu;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Managers.Analytics;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Mediators.NavButtons
{
    public class PromotionalNavButtonMediator : Mediator
    {
        /// <summary>
        /// Passed to the texture fetch in Setup as its time limit in seconds.
        /// </summary>
        private const float IMAGE_DOWNLOAD_TIMEOUT_SECONDS = 15f;
        /// <summary>
        /// Stays false until Setup finishes with valid data, and stays false for good when the data
        /// is rejected; ShowView and HideView return early while it is false.
        /// </summary>
        private bool _isInitializedAndValid;
        /// <summary>
        /// Assigned in Setup only after CheckDataValid accepts the data; the SpecialOffer timer
        /// branch later overwrites its RemainingTimeInSec.
        /// </summary>
        private NavigationIconData _data;

        /// <summary>
        /// Raised once per Setup run: false when the data is rejected (just before the view is
        /// destroyed), true once the image and timer are configured.
        /// </summary>
        public event Action<bool> Initialized;

        [Inject] public IPromoService PromoService { get; set; }
        [Inject] public PromotionalNavButtonView View { get; set; }
        [Inject] public GUIManager GuiManager { get; set; }
        [Inject] public TutorialManager TutorialManager { get; set; }
        [Inject] public TransitionManager TransitionManager { get; set; }
        [Inject] public Wheel Wheel { get; set; }
        [Inject] public ICoroutineService CoroutineService { get; set; }
        [Inject] public ISpecialOfferBundleDataManager SpecialOfferBundleDataManager { get; set; }

        public bool IsInitializedAndValid => _isInitializedAndValid;

        /// <summary>
        /// Events are hooked before Setup on both paths, so they are connected even while the promo
        /// service is still initializing.
        /// </summary>
        public override void OnRegister()
        {
            SubscribeToEvents();

            if (PromoService.IsInitialized)
            {
                StartCoroutine(Setup());
            }
            else
            {
                // Removing before adding keeps at most one subscription if OnRegister runs more
                // than once.
                PromoService.Initialized -= OnPromoServiceInitialized;
                PromoService.Initialized += OnPromoServiceInitialized;
            }
        }

        private void OnPromoServiceInitialized()
        {
            // Unsubscribes itself so that one initialization signal starts Setup only once.
            PromoService.Initialized -= OnPromoServiceInitialized;
            StartCoroutine(Setup());
        }

        private void ShowView()
        {
            if (!_isInitializedAndValid)
            {
                return;
            }

            View.Show();
        }

        private void HideView()
        {
            if (!_isInitializedAndValid)
            {
                return;
            }

            View.Hide();
        }

        /// <summary>
        /// Shows only when the main menu tab is visible, no tutorial is running, the transition
        /// state is Wheel and no transition is in progress. For example, with state Wheel but
        /// IsTransitioning true, it returns without showing.
        /// </summary>
        public void Show()
        {
            bool isInSpinTransition = TransitionManager.TransitioningState == TransitionManager.TransitionState.Wheel;

            if (!JellyServiceLocator.MainMenuInterface.IsTabVisible || TutorialManager.InTutorial || !isInSpinTransition ||
                TransitionManager.IsTransitioning)
            {
                return;
            }

            ShowView();
        }

        /// <summary>
        /// Runs as a coroutine across frames: validate, wait for the texture download, then set up
        /// the timer, and only then mark the button valid.
        /// </summary>
        private IEnumerator Setup()
        {
            NavigationIconData data = PromoService.NavigationIcon;
            bool isDataValid = CheckDataValid(data);

            if (isDataValid)
            {
                _data = data;
            }
            else
            {
                _isInitializedAndValid = false;
                Initialized.SafeInvoke(_isInitializedAndValid);
                // The yield break skips the download and leaves the flag false, so later show and
                // hide calls do nothing.
                View.DestroySelf();
                yield break;
            }

            Texture2D texture2D = null;
            Debugger.Log("Started downloading promo icon", Debugger.LogLevelType.Log);
            // The callback stores the texture in the local variable and ignores its second
            // argument; yielding the started coroutine waits until the fetch has finished.
            yield return CoroutineService.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture(_data.ContentImageURL, (t, b) => texture2D = t, IMAGE_DOWNLOAD_TIMEOUT_SECONDS));

            if (texture2D == null)
            {
                Debugger.Log("NavigationIcon: Content download failed", Debugger.LogLevelType.Log);
                // On a failed download the button is made invisible through its CanvasGroup alpha
                // but is still marked valid below.
                GetComponent<CanvasGroup>().alpha = 0f;
            }
            else
            {
                SetImage(texture2D);
            }

            // The promotion type decides which timer the view uses; with timers disabled, both are
            // hidden.
            if (_data.TimerEnabled)
            {
                switch (_data.PromotionType)
                {
                    case PromotionalIconType.Image:
                    case PromotionalIconType.None:
                    case PromotionalIconType.CashStore:
                    case PromotionalIconType.SpinStore:
                        View.InitializeTimer(_data.RemainingTimeInSec);
                        break;
                    case PromotionalIconType.WheelCampaign:
                    case PromotionalIconType.SlotCampaign:
                        View.InitializeSpecialOfferTimer(_data.RemainingTimeInSec);
                        // Wheel and slot campaign icons are removed once their timer runs out.
                        View.DestroyOnEndOfTimer();
                        break;
                    case PromotionalIconType.SpecialOffer:
                        // Special offers take their remaining time from the bundle data manager
                        // rather than from the icon data.
                        _data.RemainingTimeInSec = SpecialOfferBundleDataManager.CalculateRemainingTimeSeconds();
                        View.InitializeSpecialOfferTimer(_data.RemainingTimeInSec);
                        break;
                }
            }
            else
            {
                View.HideTimers();
            }

            // Reached whether or not the image downloaded, so a button with alpha 0 still counts
            // as valid.
            _isInitializedAndValid = true;
            Initialized.SafeInvoke(_isInitializedAndValid);
        }

        private void SetImage(Texture2D texture2D)
        {
            // The sprite covers the whole texture with a centred pivot; a 128x64 texture gives the
            // rect (0, 0, 128, 64).
            Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            View.SetImage(sprite);
        }

        private bool CheckDataValid(NavigationIconData data)
        {
            // Rejects null data, the None promotion type, or an empty or null image URL.
            bool hasToDestroy = data == null || data.PromotionType == PromotionalIconType.None || string.IsNullOrEmpty(data.ContentImageURL);
            if (hasToDestroy)
            {
                Debugger.Log("NavigationIcon: Destroyed Icon", Debugger.LogLevelType.Log);
                return false;
            }

            return true;
        }

        private void OnWheelSpinStarted(bool fastSpin)
        {
            // Clicks are blocked while the wheel spins and are allowed again in OnWheelSpinEnd.
            View.SetInteractable(false);
        }

        private void OnWheelSpinEnd(WheelSegmentEconomy economy)
        {
            View.SetInteractable(true);
        }

        /// <summary>
        /// Skipped during the tutorial; otherwise HideView still requires a valid, initialized
        /// button.
        /// </summary>
        private void Hide()
        {
            if (TutorialManager.InTutorial)
            {
                return;
            }

            HideView();
        }

        private void OnSpecialOfferPurchased(IList<BundleItem> bundleItems, bool isOneTimeOffer)
        {
            // Only a one-time special offer purchase turns off a SpecialOffer icon; other
            // purchases leave it on.
            if (isOneTimeOffer && _data.PromotionType == PromotionalIconType.SpecialOffer)
            {
                View.TurnOff();
            }
        }

        private void OnPromoPopupBundlePurchased(IList<BundleItem> bundleItems, bool isOneTimeOffer)
        {
            // Same rule as above for one-time promo popup bundles and Image icons.
            if (isOneTimeOffer && _data.PromotionType == PromotionalIconType.Image)
            {
                View.TurnOff();
            }
        }

        private void OnTutorialStateChanged(TutorialManager.TutorialState oldState, TutorialManager.TutorialState newState)
        {
            // Calls ShowView directly, so the tab, transition and tutorial checks in Show are not
            // applied here.
            if (newState == TutorialManager.TutorialState.Ended)
            {
                ShowView();
            }
        }

        /// <summary>
        /// SpecialOffer opens the cash store like CashStore does; Image opens the linked popup only
        /// for PromoPopup icons; None and the campaign types do nothing on click.
        /// </summary>
        private void Clicked()
        {
            switch (_data.PromotionType)
            {
                case PromotionalIconType.Image:
                {
                    if (_data.Type == NavigationIconType.PromoPopup)
                    {
                        PromoService.ShowPopupLinkedToNavButton();
                    }

                    break;
                }
                case PromotionalIconType.None:
                    break;
                case PromotionalIconType.CashStore:
                {
                    GuiManager.ShowCashPremiumStore(PremiumStoreAnalytics.OpenStoreButton.PromoIcon.ToString());
                    break;
                }

                case PromotionalIconType.SpinStore:
                {
                    GuiManager.ShowSpinPremiumStore(PremiumStoreAnalytics.OpenStoreButton.PromoIcon.ToString());
                    break;
                }
                case PromotionalIconType.SpecialOffer:
                {
                    GuiManager.ShowCashPremiumStore(PremiumStoreAnalytics.OpenStoreButton.PromoIcon.ToString());
                    break;
                }
                case PromotionalIconType.WheelCampaign:
                    break;
                case PromotionalIconType.SlotCampaign:
                    break;
                default:
                {
                    Debugger.Log("Navigation icon clicked, but no navigation type was defined for it", Debugger.LogLevelType.Error);
                    break;
                }
            }
        }

        /// <summary>
        /// Opening the tab hides the button unless a tutorial is running; closing it shows the
        /// button only when every condition in Show holds.
        /// </summary>
        private void HandleForthShieldTabOpenStateChanged(bool isOpen)
        {
            if (isOpen)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        /// <summary>
        /// Each helper removes before adding, so repeated calls leave a single subscription per
        /// event.
        /// </summary>
        private void SubscribeToEvents()
        {
            SubscribeToHideRequest();
            SubscribeToShowRequest();
            SubscribeToButtonClicked();
            SubscribeToTopBarEvents();
            SubscribeMainMenuEvents();
            SubscribeToWheelEvents();
            SubscribeToForthShieldTabOpenStateChanged();
            SubscribeToSpecialOfferPurchased();
            SubscribeToTutorialStateChanged();
        }

        private void SubscribeToTutorialStateChanged()
        {
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged += OnTutorialStateChanged;
        }

        private void SubscribeToWheelEvents()
        {
            Wheel.OnSpinStarterd -= OnWheelSpinStarted;
            Wheel.OnSpinStarterd += OnWheelSpinStarted;
            Wheel.OnFinishSpin -= OnWheelSpinEnd;
            Wheel.OnFinishSpin += OnWheelSpinEnd;
        }

        private void SubscribeToHideRequest()
        {
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonHideRequest -= Hide;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonHideRequest += Hide;
        }
        
        private void SubscribeToShowRequest()
        {
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonShowRequest -= Show;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonShowRequest += Show;
        }

        private void SubscribeMainMenuEvents()
        {
            JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
            JellyServiceLocator.MainMenuInterface.SideMenuStateChanged += OnSideMenuStateChanged;
        }

        private void OnSideMenuStateChanged(MainMenuState state)
        {
            // Closed goes through Show's checks, while SideMenuOpened hides directly, even during
            // a tutorial, unlike Hide; other states are ignored.
            switch (state)
            {
                case MainMenuState.Closed:
                    Show();
                    break;
                case MainMenuState.SideMenuOpened:
                    HideView();
                    break;
            }
        }

        private void SubscribeToButtonClicked()
        {
            View.ButtonClicked -= Clicked;
            View.ButtonClicked += Clicked;
        }

        private void SubscribeToTopBarEvents()
        {
            JellyServiceLocator.GameplayEventBus.ShowTopRightMenu -= Show;
            JellyServiceLocator.GameplayEventBus.ShowTopRightMenu += Show;
            JellyServiceLocator.GameplayEventBus.HideTopRightMenu -= Hide;
            JellyServiceLocator.GameplayEventBus.HideTopRightMenu += Hide;
        }

        private void SubscribeToForthShieldTabOpenStateChanged()
        {
            JellyServiceLocator.GameplayEventBus.ForthShieldTabOpenStateChanged -= HandleForthShieldTabOpenStateChanged;
            JellyServiceLocator.GameplayEventBus.ForthShieldTabOpenStateChanged += HandleForthShieldTabOpenStateChanged;
        }

        private void SubscribeToSpecialOfferPurchased()
        {
            JellyServiceLocator.GameplayEventBus.SpecialOfferPurchased -= OnSpecialOfferPurchased;
            JellyServiceLocator.GameplayEventBus.SpecialOfferPurchased += OnSpecialOfferPurchased;
            JellyServiceLocator.GameplayEventBus.PromoPopupBundlePurchased -= OnPromoPopupBundlePurchased;
            JellyServiceLocator.GameplayEventBus.PromoPopupBundlePurchased += OnPromoPopupBundlePurchased;
        }

        public override void OnRemove()
        {
            UnsubscribeFromEvents();
        }

        private void UnsubscribeFromEvents()
        {
            // Guarded because the injected service may be unset when the mediator is removed.
            if (PromoService != null)
            {
                PromoService.Initialized -= OnPromoServiceInitialized;
            }

            JellyServiceLocator.GameplayEventBus.ForthShieldTabOpenStateChanged -= HandleForthShieldTabOpenStateChanged;
            JellyServiceLocator.GameplayEventBus.SpecialOfferPurchased -= OnSpecialOfferPurchased;
            JellyServiceLocator.GameplayEventBus.PromoPopupBundlePurchased -= OnPromoPopupBundlePurchased;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonHideRequest -= Hide;
            JellyServiceLocator.GameplayEventBus.HideTopRightMenu -= Hide;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonShowRequest -= Show;
            JellyServiceLocator.GameplayEventBus.ShowTopRightMenu -= Show;
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
            JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
            View.ButtonClicked -= Clicked;
            Wheel.OnSpinStarterd -= OnWheelSpinStarted;
            Wheel.OnFinishSpin -= OnWheelSpinEnd;
        }
    }
}
