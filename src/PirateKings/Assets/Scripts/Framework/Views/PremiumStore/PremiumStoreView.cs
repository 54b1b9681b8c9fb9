/*
 * Drives the premium store panel hosted in the top wood bar. It has two scrollable lists of spin
 * and cash items plus a special-offer area with a bundle image, a purchase button, an expiry timer
 * and fallback layouts for one to four bundle items. Start instantiates every item twice, once
 * into the plain list and once into the bundle-layout list, and SetWithBundleMode or
 * SetNoBundleMode chooses which scroll view is visible. Each enable starts Show, which scrolls
 * according to the in-app type last given to SetData and plays the open animation. Hide plays the
 * close animation, stops the offer timer and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Assets.Scripts.GUI.Store;
using PirateKings.Components.UI;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Views.Player;
using PirateKings.GUI;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.PremiumStore
{
    public class PremiumStoreView : View
    {
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";
        private const string CONTENT_OPEN_STATE_NAME = "ContentOpen";
        private const string CASH_FORMAT_STRING = "{0:n0}";
        /// <summary>
        /// Text the timer label switches to once the offer countdown reaches its end.
        /// </summary>
        private const string ENDING_SPECIAL_OFFER_TEXT = "Ending";
        private const string SET_TIMER_TO_ENDING_TRIGGER = "set_timer_to_ending";
        private const string ONE_TIME_OFFER_TEXT = "ONE TIME OFFER!";
        private const string SPECIAL_OFFER_TEXT = "SPECIAL OFFER!";

        [SerializeField] private Animator _animator;
        [SerializeField] private PremiumStoreItemNew _storeItemPrefab;
        [SerializeField] private RectTransform _spinItemsContainer;
        [SerializeField] private RectTransform _cashItemsContainer;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private RectTransform _spinItemsContainerBundleLayout;
        [SerializeField] private RectTransform _cashItemsContainerBundleLayout;
        [SerializeField] private ScrollRect _scrollRectBundleLayout;

        [SerializeField] private Color _purchaseButtonDefaultLightestColor;
        [SerializeField] private Color _purchaseButtonDeaultDarkestColor;

        [SerializeField] private GameObject _specialOfferBundleGameObject;
        [SerializeField] private Image _specialOfferBundleImage;
        [SerializeField] private Button _purchaseButton;
        [SerializeField] private GameObject _specialOfferExpirationTimerObject;
        [SerializeField] private StopWatchCustomFormat _specialOfferExpirationStopWatch;
        [SerializeField] private TextMeshProUGUI _specialOfferTimerText;
        [SerializeField] private TextMeshProUGUI _specialOfferPriceText;
        [SerializeField] private TextMeshProUGUI _specialOfferCurrencyText;

        [SerializeField] private BundleItemsLayout _oneItemLayout;
        [SerializeField] private BundleItemsLayout _twoItemsLayout;
        [SerializeField] private BundleItemsLayout _threeItemsLayout;
        [SerializeField] private BundleItemsLayout _fourItemsLayout;

        [SerializeField] private TextMeshProUGUI _oneTimeOfferTextObject;
        [SerializeField] private GameObject _bundleLayoutsObject;
        
        [SerializeField] private PlayerResourcesStatusBarView _playerResourcesStatusBar;

        [SerializeField] private Color _endingTimerColor;
        [SerializeField] private Animator _timerAnimator;

        [SerializeField] private UnityEngine.UI.Button _bannerButton;

        /// <summary>
        /// Written only by SetData and read by ResetScrollPosition when the panel shows.
        /// </summary>
        private InAppType _inAppType;
        private GradientMappedImage _purchaseButtonImage;

        public event Action SpecialOfferPurchaseButtonClick;

        public PlayerResourcesStatusBarView PlayerStatusBar
        {
            get { return _playerResourcesStatusBar; }
        }

        /// <summary>
        /// Keyed by bundle item count minus one, so key 0 holds the one-item layout.
        /// </summary>
        private IDictionary<int, BundleItemsLayout> _bundleItemsLayouts;

        protected override void Awake()
        {
            base.Awake();

            // Cached gradient component that both ConfigurePurchaseButton color methods rely on.
            _purchaseButtonImage = _purchaseButton.GetComponent<GradientMappedImage>();

            _bundleItemsLayouts = new Dictionary<int, BundleItemsLayout>();
            _bundleItemsLayouts.Add(0, _oneItemLayout);
            _bundleItemsLayouts.Add(1, _twoItemsLayout);
            _bundleItemsLayouts.Add(2, _threeItemsLayout);
            _bundleItemsLayouts.Add(3, _fourItemsLayout);
            
            // The banner starts non-interactable until outside code calls TurnOnBannerButton.
            TurnOffBannerButton();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Every activation replays Show, including when the top wood bar reactivates this
            // reused instance.
            StartCoroutine(Show());
        }

        protected override void Start()
        {
            base.Start();

            // Start runs once per instance, so re-enabling never duplicates items. Each package
            // fills both its plain and its bundle container, so either scroll view has the same
            // items whichever mode is set.
            SetItems(LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items, _spinItemsContainer);
            SetItems(LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items, _spinItemsContainerBundleLayout);
            SetItems(LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items, _cashItemsContainer);
            SetItems(LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items, _cashItemsContainerBundleLayout);
        }

        private void SetItems(List<PremiumItem> premiumItems, RectTransform itemsContainer)
        {
            for (int i = 0; i < premiumItems.Count; i++)
            {
                PremiumItem premiumItem = premiumItems[i];

                PremiumStoreItemNew storeItem = Instantiate(_storeItemPrefab);
                // The item receives its position within its own package list.
                storeItem.Init(premiumItem, i);
                // Passing false keeps the item's prefab layout relative to the container.
                storeItem.transform.SetParent(itemsContainer, false);
            }
        }

        public IEnumerator Hide()
        {
            _animator.SetTrigger(CONTENT_CLOSE_STATE_NAME);

            yield return null; // It will be false next frame otherwise

            float clipLength = _animator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);

            // Stopping the stopwatch and removing the End handler before deactivating keeps the
            // offer callback from staying subscribed while hidden.
            StopSpecialOfferTimer();

            gameObject.SetActive(false);
        }

        public IEnumerator Show()
        {
            // The scroll position is reset before the object activates and animates, so the list
            // opens at its starting point.
            ResetScrollPosition();
            gameObject.SetActive(true);

            _animator.SetTrigger(CONTENT_OPEN_STATE_NAME);

            yield return null; // It will be false next frame otherwise

            float clipLength = _animator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);
        }

        private void ResetScrollPosition()
        {
            // In a ScrollRect, 0 is the bottom and 1 the top. Cash opens at the bottom and every
            // other type at the top, and both scroll views are reset so switching modes keeps the
            // same position.
            if (_inAppType == InAppType.Cash)
            {
                _scrollRectBundleLayout.verticalNormalizedPosition = 0;
                _scrollRect.verticalNormalizedPosition = 0;
            }
            else
            {
                _scrollRectBundleLayout.verticalNormalizedPosition = 1;
                _scrollRect.verticalNormalizedPosition = 1;
            }
        }

        public void InitializeStatusBar(long cashAmount, int spinsAmount, long dailyCoinsAmount, int shieldsAmount)
        {
            _playerResourcesStatusBar.InitializeStatusBar(cashAmount, spinsAmount, dailyCoinsAmount, shieldsAmount, -1);
        }

        public void SetData(object data)
        {
            // Null or any other data type is ignored, and the previous in-app type stays in
            // effect.
            if (!(data is ShowPremiumStoreSignalData))
                return;

            ShowPremiumStoreSignalData showPremiumStoreSignalData = data as ShowPremiumStoreSignalData;

            _inAppType = showPremiumStoreSignalData.InAppType;
        }

        public void SetPurchaseButtonData(string formatedPrice, string currencyCode)
        {
            _specialOfferPriceText.text = formatedPrice;
            _specialOfferCurrencyText.text = currencyCode;
        }

        public void OnPurchaseSpecialOfferButtonClick()
        {
            SpecialOfferPurchaseButtonClick.SafeInvoke();
        }

        public void SetNoTimerMode()
        {
            _specialOfferExpirationTimerObject.SetActive(false);
            _specialOfferExpirationStopWatch.Stop();
        }

        public void SetTimerMode(int remainingSeconds)
        {
            _specialOfferExpirationTimerObject.SetActive(true);

            if (remainingSeconds > 0)
            {
                // Removing before adding keeps a single subscription however often SetTimerMode is
                // called.
                _specialOfferExpirationStopWatch.End -= OnSpecialOfferTimerEnd;
                _specialOfferExpirationStopWatch.End += OnSpecialOfferTimerEnd;

                _specialOfferExpirationStopWatch.StartTimer(remainingSeconds);
            }
            else
            {
                _specialOfferExpirationStopWatch.End -= OnSpecialOfferTimerEnd;
                _specialOfferExpirationStopWatch.Stop();
                SetSpecialOfferTimerToEnding();
            }
        }

        private void StopSpecialOfferTimer()
        {
            _specialOfferExpirationStopWatch.Stop();
            _specialOfferExpirationStopWatch.End -= OnSpecialOfferTimerEnd;
        }

        private void OnSpecialOfferTimerEnd()
        {
            StopSpecialOfferTimer();
            SetSpecialOfferTimerToEnding();
        }

        private void SetSpecialOfferTimerToEnding()
        {
            _timerAnimator.SetTrigger(SET_TIMER_TO_ENDING_TRIGGER);
            _specialOfferTimerText.color = _endingTimerColor;
            _specialOfferTimerText.text = ENDING_SPECIAL_OFFER_TEXT;
            // Disables the stopwatch component, and with it the stopwatch's own updates, so the
            // ending text set above is not overwritten.
            _specialOfferExpirationStopWatch.enabled = false;
        }

        public void SetWithBundleMode()
        {
            // Bundle mode shows the offer area and the bundle-layout list, and hides the plain
            // list. SetNoBundleMode below does the reverse.
            _specialOfferBundleGameObject.SetActive(true);
            _scrollRectBundleLayout.gameObject.SetActive(true);
            _scrollRect.gameObject.SetActive(false);
        }

        public void SetBundleFallbackImage()
        {
        }

        public void DisableFallbackLayouts()
        {
            // Also hides the one-time or special offer text, which EnableFallbackLayouts leaves as
            // it is.
            _bundleLayoutsObject.SetActive(false);
            _oneTimeOfferTextObject.gameObject.SetActive(false);
        }

        public void EnableFallbackLayouts()
        {
            _bundleLayoutsObject.SetActive(true);
        }

        public void ConfigureFallbackLayout(bool isOneTimeOffer, IList<BundleItem> bundleItems)
        {
            _oneTimeOfferTextObject.text = isOneTimeOffer ? ONE_TIME_OFFER_TEXT : SPECIAL_OFFER_TEXT;

            // For example, three items give key 2 and the three-item layout. Counts outside 1 to
            // 4, including an empty list, throw KeyNotFoundException, and only the chosen layout
            // receives the items.
            int itemsCount = bundleItems.Count - 1;

            BundleItemsLayout itemsLayout = _bundleItemsLayouts[itemsCount];
            itemsLayout.ApplyBundleItems(bundleItems);
        }

        public void SetBundleImage(Sprite specialOfferSprite)
        {
            _specialOfferBundleImage.sprite = specialOfferSprite;
        }

        public void TurnOnBannerButton()
        {
            _bannerButton.interactable = true;
        }

        public void TurnOffBannerButton()
        {
            _bannerButton.interactable = false;
        }
       
        public void ConfigureBannerOnly()
        {
            SetNoTimerMode();
            // Banner-only mode drops both the expiry timer and the purchase button, leaving just
            // the bundle banner.
            _purchaseButton.gameObject.SetActive(false);
        }

        public void ConfigurePurchaseButtonColors(Color lightestColor, Color darkestColor, Color strokeColor)
        {
            _purchaseButtonImage.UpdateVertexColorGradient(lightestColor, darkestColor);
            // The stroke color is used for both the outline and the fill of the currency text.
            _specialOfferCurrencyText.outlineColor = strokeColor;
            _specialOfferCurrencyText.color = strokeColor;
        }

        public void ConfigurePurchaseButtonDefaultColors()
        {
            // Restores only the gradient. The currency text keeps whatever color
            // ConfigurePurchaseButtonColors last gave it.
            _purchaseButtonImage.UpdateVertexColorGradient(_purchaseButtonDefaultLightestColor, _purchaseButtonDeaultDarkestColor);
        }
        
        public void SetNoBundleMode()
        {
            _specialOfferBundleGameObject.SetActive(false);
            _scrollRectBundleLayout.gameObject.SetActive(false);
            _scrollRect.gameObject.SetActive(true);
        }

        private void ScrollToCash()
        {
        }

        private bool ShowBundle { get; set; }
        /// <summary>
        /// Returns the bundle-layout scroll view when ShowBundle is true, and the plain one
        /// otherwise.
        /// </summary>
        private ScrollRect TargetScrollRect
        {
            get { return ShowBundle ? _scrollRectBundleLayout : _scrollRect; }
        }
    }
}
