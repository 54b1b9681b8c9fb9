/*
 * Drives a gold-claim progress bar that can show either a regular or a powered-up variant, plus a
 * claim button and a purchase-powerup button. The Animator on this object handles the slide-in and
 * slide-out through an "is_visible" bool. State machine behaviours on that controller raise events
 * that switch the layout root on when the hidden state is left and off when it is entered.
 * Tweeners animate the fill and the gold amount, and C# events pass clicks and show/hide moments
 * to whoever listens. Awake must run first, since it caches the animator, subscribes to the
 * behaviours and starts with the bar hidden.
 */
using System;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Utils;
using PirateKings.Framework.Behaviours;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.Popups
{
    /// <summary>
    /// Guarantees an Animator on this object, which Awake reads as _claimBarAnimator; the claim
    /// button has its own separate animator.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class ClaimProgressBarView : View
    {
        /// <summary>
        /// These parameter names must match the parameters of this object's Animator controller, or
        /// the SetBool, GetBool and SetTrigger calls below change nothing.
        /// </summary>
        private const string IS_CLAIM_PROGRESS_BAR_VISIBLE_VARIABLE_NAME = "is_visible";
        private const string IS_POWERUP_ACTIVE_VARIABLE_NAME = "is_powerup_active";
        private const string HIDE_PURCHASE_POWERUP_BUTTON_TRIGGER_NAME = "hide_purchase_powerup_button";

        /// <summary>
        /// State names played on layer 0 of _claimButtonAnimator by UpdateClaimButtonState.
        /// </summary>
        private const string CLAIM_BUTTON_CLAIM_SATE_ANIMATION_NAME = "ClaimStateAnim";
        private const string CLAIM_BUTTON_DEFAULT_STATE_ANIMATION_NAME = "Normal";

        [SerializeField]
        private GameObject _regularProgressBarContainer;

        [SerializeField]
        private TextMeshProUGUI _regularCurrentGoldAmount;

        [SerializeField]
        private Image _regularFillProgressImage;

        [SerializeField]
        private GameObject _purchasePowerupButtonContainer;
        
        [SerializeField]
        private UnityEngine.UI.Button _purchasePowerupButton;

        [SerializeField]
        private Sprite _emptyPurchaseButtonSprite;

        [SerializeField]
        private ParticleSystem _purchaseButtonBecameEmptyParticles;

        [SerializeField]
        private TextMeshProUGUI _multiplierTmText;
        
        [SerializeField]
        private GameObject _poweredUpProgressBarContainer;

        [SerializeField]
        private TextMeshProUGUI _poweredUpCurrentGoldAmount;

        [SerializeField]
        private Image _poweredUpFillProgressImage;

        [SerializeField]
        private TextMeshProUGUI _goldRateText;

        [SerializeField]
        private TextMeshProUGUI _goldCapacityText;

        [SerializeField]
        private UnityEngine.UI.Button _claimButton;
        
        [SerializeField]
        private GameObject _disabeldClaimButton;

        [SerializeField]
        private Animator _claimButtonAnimator;

        [SerializeField]
        private GameObject _tutorialHandGameObject;
        
        [SerializeField]
        private ValueToTween _goldFillProgressTweener;

        [SerializeField]
        private ValueToTween _currentGoldAmountTweener;

        [SerializeField]
        private GameObject _layoutRoot;
        
        [SerializeField]
        private ParticleSystem _pickAxeExplosionParticles;

        /// <summary>
        /// Exposed only through ClaimAnimationTime; nothing in this class reads it otherwise.
        /// </summary>
        [SerializeField]
        private float _claimAnimationTime = 2f;

        public ClaimProgressBarView()
        {
        }

        /// <summary>
        /// Raised by SlideUp just before the visibility bool is set to true.
        /// </summary>
        public event Action BeforeShow;

        /// <summary>
        /// Raised by SlideDown just before the visibility bool is set to false.
        /// </summary>
        public event Action BeforeHide;

        public event Action ClaimButtonPressed;

        public event Action PurchasePowerupButtonClicked;
        
        private TweenWrapper _goldAmountTweenWrapper;
        private Animator _claimBarAnimator;
        private RectTransform _claimButtonRectTransform;
        /// <summary>
        /// Selects which text and fill image CurrentGoldAmountTmText and CurrentFillProgressImage
        /// return; only the two Turn...ProgressBarOn methods change it.
        /// </summary>
        private bool _isInPoweredUpMode;
        
        /// <summary>
        /// Holds only the most recent callback, so a second HidePurchaseButtonWithAnimation call
        /// before the animation ends replaces the first one.
        /// </summary>
        private Action _purchaseButtonHideEndCallback;

        protected override void Awake()
        {
            base.Awake();

            _claimBarAnimator = GetComponent<Animator>();
            
            // The controller must contain both behaviours, because these subscriptions are not
            // null-checked as they are in OnDestroy.
            var claimBarHiddenBehaviour = _claimBarAnimator.GetBehaviour<ClaimBarHiddenBehaviour>();
            claimBarHiddenBehaviour.StateEntered += OnClaimBarSlideDown;
            claimBarHiddenBehaviour.StateExited += BeforeClaimBarSlideUp;

            var buyFasterMinersButtonHideEndBehaviour =
                _claimBarAnimator.GetBehaviour<BuyFasterMinersButtonHideEnd>();

            // Removing before adding keeps a single subscription even if this line runs more than
            // once.
            buyFasterMinersButtonHideEndBehaviour.ButtonIsHidden -= OnPurchaseButtonBecameHidden;
            buyFasterMinersButtonHideEndBehaviour.ButtonIsHidden += OnPurchaseButtonBecameHidden;
            
            _claimButtonRectTransform = _claimButton.GetComponent<RectTransform>();

            _goldFillProgressTweener.OnValueChanged += OnGoldFillProgressTweenerValueChanged;
            _goldFillProgressTweener.OnTweenComplete += OnGoldFillProgressTweenerComplete;

            // The wrapper is given SetCurrentGoldAmountTweenerValue as its setter, is exposed
            // through GoldAmountTweenWrapper, and is unregistered in OnDestroy.
            _goldAmountTweenWrapper = new TweenWrapper(_currentGoldAmountTweener, SetCurrentGoldAmountTweenerValue);

            // The bar starts inactive and only becomes active when the animator leaves the hidden
            // state (BeforeClaimBarSlideUp).
            HideClaimBar();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // GetBehaviour is null-checked here, so teardown tolerates a controller without these
            // behaviours.
            var claimBarHiddenBehaviour = _claimBarAnimator.GetBehaviour<ClaimBarHiddenBehaviour>();
            if (claimBarHiddenBehaviour != null)
            {
                claimBarHiddenBehaviour.StateEntered -= OnClaimBarSlideDown;
                claimBarHiddenBehaviour.StateExited -= BeforeClaimBarSlideUp;
            }
            
            var buyFasterMinersButtonHideEndBehaviour =
                _claimBarAnimator.GetBehaviour<BuyFasterMinersButtonHideEnd>();

            if (buyFasterMinersButtonHideEndBehaviour != null)
            {
                buyFasterMinersButtonHideEndBehaviour.ButtonIsHidden -= OnPurchaseButtonBecameHidden;
            }

            _goldFillProgressTweener.OnValueChanged -= OnGoldFillProgressTweenerValueChanged;
            _goldFillProgressTweener.OnTweenComplete -= OnGoldFillProgressTweenerComplete;

            _goldAmountTweenWrapper.UnregisterEvents();
        }

        public void SetMultiplierText(float multiplier)
        {
            // For example, 2 shows as "x2" and 1.5 as "x1.5", using the float's default
            // formatting.
            _multiplierTmText.text = $"x{multiplier}";
        }

        public void SwitchPurchaseButtonToEmpty()
        {
            // Turning on the particle object plays the effect as the button switches to the empty
            // sprite.
            _purchaseButtonBecameEmptyParticles.gameObject.SetActive(true);
            _purchasePowerupButton.image.sprite = _emptyPurchaseButtonSprite;
        }
        
        private void HideClaimBar()
        {
            _layoutRoot.SetActive(false);
        }
           
        private void ShowClaimBar()
        {
            _layoutRoot.SetActive(true);
        }

        public void TurnHandAnimationOn()
        {
            _tutorialHandGameObject.SetActive(true);
        }
        
        public void TurnHandAnimationOff()
        {
            _tutorialHandGameObject.SetActive(false);
        }

        public void SetGoldProgressPercentage(float percentage)
        {
            // Writes to the fill image of whichever bar the current mode selects; fill amounts run
            // from 0 (empty) to 1 (full).
            CurrentFillProgressImage.fillAmount = percentage;
        }

        public void UpdateClaimButtonState(float percentage)
        {
            // Any value of 1 or more counts as full. For example, 0.99 plays "Normal" and 1.0
            // plays "ClaimStateAnim".
            var isReadyForClaim = percentage >= 1;

            if (isReadyForClaim)
            {
                _claimButtonAnimator.Play(CLAIM_BUTTON_CLAIM_SATE_ANIMATION_NAME, 0);
            }
            else
            {
                _claimButtonAnimator.Play(CLAIM_BUTTON_DEFAULT_STATE_ANIMATION_NAME, 0);
            }
        }

        public void SetCurrentGoldAmount(string currentGoldAmount)
        {
            CurrentGoldAmountTmText.text = currentGoldAmount;
        }
        
        public void SetGoldRate(string goldRate)
        {
            _goldRateText.text = goldRate;
        }

        public void SetGoldCapacity(string goldCapacity)
        {
            _goldCapacityText.text = goldCapacity;
        }
        
        public void EnableClaimButton()
        {
            // The live button and the disabled object are swapped together so exactly one of them
            // shows.
            _claimButton.gameObject.SetActive(true);
            _disabeldClaimButton.gameObject.SetActive(false);
        }
        
        public void DisableClaimButton()
        {
            _claimButton.gameObject.SetActive(false);
            _disabeldClaimButton.gameObject.SetActive(true);
        }
        
        public void SetClaimButtonInterractable(bool interractable)
        {
            // This affects only the live button, not the disabled object shown by
            // DisableClaimButton.
            _claimButton.interactable = interractable;
        }

        public void SlideDown()
        {
            // Does nothing while the bar is already hidden, so BeforeHide is raised at most once
            // per hide. The layout root is deactivated later, when the animator enters its hidden
            // state.
            if (IsVisible)
            {
                BeforeHide.SafeInvoke();    
                _claimBarAnimator.SetBool(IS_CLAIM_PROGRESS_BAR_VISIBLE_VARIABLE_NAME, false);
            }
        }
        
        public void SlideUp()
        {
            // The early return keeps repeated calls from raising BeforeShow again while the bar is
            // visible.
            if (IsVisible)
            {
                return;
            }
            
            BeforeShow.SafeInvoke();
            _claimBarAnimator.SetBool(IS_CLAIM_PROGRESS_BAR_VISIBLE_VARIABLE_NAME, true);
            
        }

        public void OnClaimButtonPressed()
        {
            ClaimButtonPressed.SafeInvoke();
        }

        public void ShowClaimSuccessAnimation(float animationTime)
        {
            // Empties the current bar from its present fill to 0 over animationTime seconds with a
            // QuintIn ease, which starts slow and speeds up. Each value reaches the image through
            // OnGoldFillProgressTweenerValueChanged. For example, a fill of 0.8 with time 2 drains
            // to 0 over 2 seconds.
            _goldFillProgressTweener.Play(CurrentFillProgressImage.fillAmount, 0, animationTime, Easing.EaseType.QuintIn);
        }
        
        private void OnGoldFillProgressTweenerValueChanged(float value)
        {
            SetGoldProgressPercentage(value);
        }
        
        private void OnGoldFillProgressTweenerComplete()
        {
        }
        
        private void SetCurrentGoldAmountTweenerValue(long value)
        {
            // For example, 1234567 shows as "$1,234,567", with the group separator of the current
            // culture.
            CurrentGoldAmountTmText.text = $"${value:n0}";
        }
 
        private void OnClaimBarSlideDown()
        {
            // Runs when the animator enters its hidden state, that is, after the slide-down has
            // played.
            HideClaimBar();
        }
        
        private void BeforeClaimBarSlideUp()
        {
            // Runs when the animator leaves its hidden state, so the content is active before the
            // slide-up plays.
            ShowClaimBar();
        }
        
        private void OnPurchaseButtonBecameHidden()
        {
            // Called when the controller's hide-end behaviour reports that the purchase button is
            // hidden; it forwards to the stored callback.
            _purchaseButtonHideEndCallback.SafeInvoke();
        }

        public void TurnNonPoweredUpProgressBarOn()
        {
            // After this call, SetCurrentGoldAmount, SetGoldProgressPercentage and the claim tween
            // target the regular bar's elements.
            _isInPoweredUpMode = false;
            _regularProgressBarContainer.SetActive(true);
            _poweredUpProgressBarContainer.SetActive(false);
            _claimBarAnimator.SetBool(IS_POWERUP_ACTIVE_VARIABLE_NAME, false);
        }

        public void TurnPoweredUpProgressBarOn()
        {
            // After this call, gold amount and fill updates target the powered-up bar's elements,
            // and the animator's powerup bool is set.
            _isInPoweredUpMode = true;
            _regularProgressBarContainer.SetActive(false);
            _poweredUpProgressBarContainer.SetActive(true);
            _claimBarAnimator.SetBool(IS_POWERUP_ACTIVE_VARIABLE_NAME, true);
        }

        public void PlayPickAxeExplosionEffect()
        {
            _pickAxeExplosionParticles.Play(true);
        }
        
        public void TurnOnPurchasePowerupButton()
        {
            _purchasePowerupButtonContainer.SetActive(true);
        }

        public void TurnOffPurchaseButton()
        {
            _purchasePowerupButtonContainer.SetActive(false);
        }
        
        public void OnPurchasePowerupButtonClick()
        {
            PurchasePowerupButtonClicked.SafeInvoke();
        }

        public void HidePurchaseButtonWithAnimation(Action callback)
        {
            _purchaseButtonHideEndCallback = callback;
            // The callback runs only when the animation reaches the hide-end behaviour; if the
            // trigger never leads there, it is never called.
            _claimBarAnimator.SetTrigger(HIDE_PURCHASE_POWERUP_BUTTON_TRIGGER_NAME);
        }

        public void SetPurchasePowerupButtonInterractable(bool isInterractable)
        {
            _purchasePowerupButton.interactable = isInterractable;
        }

        private TextMeshProUGUI CurrentGoldAmountTmText =>
            _isInPoweredUpMode ? _poweredUpCurrentGoldAmount : _regularCurrentGoldAmount;

        private Image CurrentFillProgressImage =>
            _isInPoweredUpMode ? _poweredUpFillProgressImage : _regularFillProgressImage;

        public bool IsHandAnimationOn => _tutorialHandGameObject.activeSelf;
        /// <summary>
        /// This is the world-space position of the claim button's transform.
        /// </summary>
        public Vector3 ClaimButtonPosition => _claimButtonRectTransform.transform.position;
        public float ClaimAnimationTime => _claimAnimationTime;
        public ValueToTween GoldFillProgressTweener => _goldFillProgressTweener;
        public ValueToTween GoldAmountTweener => _currentGoldAmountTweener;
        public TweenWrapper GoldAmountTweenWrapper => _goldAmountTweenWrapper;
        public float FillProgress => CurrentFillProgressImage.fillAmount;

        /// <summary>
        /// Reads the animator bool rather than _layoutRoot, so it becomes false as soon as
        /// SlideDown is called, before the slide animation finishes.
        /// </summary>
        public bool IsVisible => _claimBarAnimator.GetBool(IS_CLAIM_PROGRESS_BAR_VISIBLE_VARIABLE_NAME);
    }
}
