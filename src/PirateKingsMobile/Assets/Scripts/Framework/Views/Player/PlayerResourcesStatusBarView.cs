/*
 * Shows the player's cash, spins, daily coins, stars and up to three shields in a status bar, and
 * plays the claim effects when any of them grows. Awake gathers the three shield objects and their
 * particle systems into parallel lists. It also subscribes to the end-of-animation behaviours on
 * the Animator and wires the cash and spins tweeners to the text fields, and the Play methods rely
 * on that setup. InitializeStatusBar sets the starting totals. PlayCashClaimed, PlaySpinsClaimed,
 * PlayDailyCoinClaimed and PlayStarsClaimed each write a "+n" label, fire an Animator trigger,
 * advance the stored total and raise ClaimAnimationStart. When an Animator behaviour reports the
 * end of a claim, the matching IsPlaying flag is cleared, ClaimAnimationEnded is raised and the
 * animated-text canvas goes back to its cached sorting order.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Utils;
using PirateKings.Framework.Behaviours;
using PirateKings.Framework.DataTypes.Store;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PirateKings.Framework.Views.Player
{
    public class PlayerResourcesStatusBarView : View
    {
        /// <summary>
        /// It receives a value that is already text from ToString("N0"), so grouping such as
        /// 1234567 to "1,234,567" comes from that call, and the format item only places the string.
        /// </summary>
        private const string CASH_FORMAT_STRING = "{0:n0}";
        private const string PLAY_CASH_CLAIMED_EFFECT_TRIGGER_NAME = "play_cash_claimed";
        private const string PLAY_SPINS_CLAIMED_EFFECT_TRIGGER_NAME = "play_spins_claimed";
        private const string PLAY_DAILY_COIN_CLAIMED_EFFECT_TEIGGER_NAME = "play_daily_coin_claimed";
        private const string PLAY_CANT_CLAIM_SHIELD_ANIMATION = "play_cant_claim_shield";
        private const string PLAY_STARS_CLAIMED_EFFECT_TEIGGER_NAME = "play_stars_claimed";
        private const string PLAY_EMERGENT_STOP_TRANSITION = "emergent_stop";
        private const string CLAIMED_CASH_FORMAT_STRING = "+{0:n0}";

        #region Event relared fields

        /// <summary>
        /// Raised from OnClaimAnimationEnded after the matching IsPlaying flag has been cleared, so
        /// listeners already see the flag as false.
        /// </summary>
        public event Action<PlayerResourceType> ClaimAnimationEnded;

        /// <summary>
        /// Raised by the four Play...Claimed methods after the total is advanced, and once for each
        /// shield that ShowShieldClaimed actually shows.
        /// </summary>
        public event Action<PlayerResourceType> ClaimAnimationStart;

        public event Action CantClaimShieldAnimationStart;

        #endregion

        #region Scene content references

        [SerializeField] private Animator _animator;

        [SerializeField] private TextMeshProUGUI _cashAmountText;

        [SerializeField] private TextMeshProUGUI _cashAmountClaimText;

        [SerializeField] private TextMeshProUGUI _spinsAmountText;

        [SerializeField] private TextMeshProUGUI _spinsAmountClaimText;

        [SerializeField] private TextMeshProUGUI _dailyCoinsAmountText;

        [SerializeField] private TextMeshProUGUI _dailyCoinsAmountClaimText;
        
        [SerializeField] private TextMeshProUGUI _starsAmountText;

        [SerializeField] private TextMeshProUGUI _starsCoinsAmountClaimText;

        #endregion

        #region Tween configuration fields

        [SerializeField] private ValueToTween _cashTweener;

        [Range(0.2f, 1.5f)]
        [SerializeField] private float _cashTweenTime;

        /// <summary>
        /// Built in Awake in first, second, third order, so an index here also picks the particle
        /// system at the same index in _shieldParticles.
        /// </summary>
        private IList<GameObject> _shieldObjects;

        [SerializeField] private ValueToTween _spinsTweener;

        [Range(0.2f, 1.5f)]
        [SerializeField] private float _spinsTweenTime;

        [SerializeField] private GameObject _firstShieldObject;

        [SerializeField] private GameObject _secondShieldObject;

        [SerializeField] private GameObject _thirdShieldObject;

        [SerializeField] private ParticleSystem _firstShieldParticles;

        [SerializeField] private ParticleSystem _secondShieldParticles;

        [SerializeField] private ParticleSystem _thirdShieldParticles;

        [SerializeField] private bool _overrideSortingOrderForAnimatedText;

        [SerializeField] private Canvas _animatedTextCanvas;

        [SerializeField] public int _sortingOrderForTextDuringAnimation;

        #endregion

        // Current resources amount
        private long _currentCashAmount;
        /// <summary>
        /// Stored totals that each claim method advances after starting its effect; for cash and
        /// spins they are the start value of the next tween.
        /// </summary>
        private int _currentSpinsAmount;
        private long _currentDailyCoinsAmount;
        private int _currentStarsAmount;

        private IList<ParticleSystem> _shieldParticles;

        /// <summary>
        /// Cached in Awake, before any override, so ResetAnimatedTextLayerOrder can restore the
        /// canvas's scene value.
        /// </summary>
        private int _defaultAnimatedTextCanvasSortingOrder;

        private TweenWrapper _cashTweenWrapper;

        public bool OverrideSortingOrderForAnimatedText
        {
            get { return _overrideSortingOrderForAnimatedText; }
        }

        public bool IsPlayingCashAnimation { get; private set; }

        public bool IsPlayingSpinsAanimation { get; private set; }
        
        public bool IsPlayingDailyCoinAnimation { get; private set; }

        protected override void Awake()
        {
            if (_animatedTextCanvas != null)
            {
                _defaultAnimatedTextCanvasSortingOrder = _animatedTextCanvas.sortingOrder;
            }

            _shieldObjects = new List<GameObject>();
            _shieldObjects.Add(_firstShieldObject);
            _shieldObjects.Add(_secondShieldObject);
            _shieldObjects.Add(_thirdShieldObject);

            _shieldParticles = new List<ParticleSystem>();
            _shieldParticles.Add(_firstShieldParticles);
            _shieldParticles.Add(_secondShieldParticles);
            _shieldParticles.Add(_thirdShieldParticles);

            IsPlayingCashAnimation = false;

            // Animator state behaviours report when a claim animation finishes, and
            // OnClaimAnimationEnded is fed from their Ended events.
            var updateAnimationEndedUnityEvents =
                _animator.GetBehaviours<PlayerResourcesStatusBarUpdateAnimationEnded>();
            foreach (var unityEvent in updateAnimationEndedUnityEvents)
            {
                // To ensure we won't try to bind multiple listeners to one event
                unityEvent.Ended -= OnClaimAnimationEnded;
                // In C#, removing a handler that was never added does nothing, so this pair is
                // harmless on the first Awake and leaves one subscription per behaviour.
                unityEvent.Ended += OnClaimAnimationEnded;
            }

            // The wrapper receives SetCashAmount as the routine that writes a cash value to the
            // text, and OnDestroy calls its UnregisterEvents.
            _cashTweenWrapper = new TweenWrapper(_cashTweener, SetCashAmount);
            _spinsTweener.OnValueChanged += OnSpinsTweenerValueChanged;
        }

        protected override void OnDestroy()
        {
            _cashTweenWrapper.UnregisterEvents();
        }

        /// <summary>
        /// A starsAmount of -1 leaves the stars total and text as they were, while any other value,
        /// 0 included, replaces them.
        /// </summary>
        public void InitializeStatusBar(long cashAmount, int spinsAmount, long dailyCoinsAmount, int shieldsAmount, int starsAmount = -1)
        {
            _currentCashAmount = cashAmount;
            SetCashAmount(_currentCashAmount);

            _currentSpinsAmount = spinsAmount;
            _spinsAmountText.text = _currentSpinsAmount.ToString();
            
            _currentDailyCoinsAmount = dailyCoinsAmount;
            _dailyCoinsAmountText.text = _currentDailyCoinsAmount.ToString();

            if (starsAmount != -1)
            {
                _currentStarsAmount = starsAmount;
                _starsAmountText.text = _currentStarsAmount.ToString();
            }

            // Hiding every shield first makes the result exact: with shieldsAmount 2, indexes 0
            // and 1 end active and index 2 inactive, whatever was shown before.
            HideAllShields();
            SetShieldsCount(shieldsAmount);
        }

        private void OnClaimAnimationEnded(PlayerResourceType claimedResourceType)
        {
            // Shield and Star have no IsPlaying flag, so they match no case but still raise the
            // event and reset the canvas below.
            switch (claimedResourceType)
            {
                case PlayerResourceType.Cash:
                    IsPlayingCashAnimation = false;
                    break;

                case PlayerResourceType.Spins:
                    IsPlayingSpinsAanimation = false;
                    break;

                case PlayerResourceType.SlotMachineCoin:
                    IsPlayingDailyCoinAnimation = false;
                    break;
            }

            ClaimAnimationEnded.SafeInvoke(claimedResourceType);

            // This runs on every claim end, even when the sorting override was never applied, and
            // then simply writes the default values again.
            ResetAnimatedTextLayerOrder();
        }

        public void PlayCashClaimed(long claimedAmount)
        {
            IsPlayingCashAnimation = true;

            SetClaimedCashAmount(claimedAmount);

            // The tween starts from the total before it is advanced below: with 1000 held and 250
            // claimed, it runs 1000 to 1250 over _cashTweenTime, and only then does
            // _currentCashAmount become 1250, whereas advancing first would start the tween at its
            // end value.
            _cashTweenWrapper.Play(_currentCashAmount, (_currentCashAmount + claimedAmount), _cashTweenTime);

            _animator.SetTrigger(PLAY_CASH_CLAIMED_EFFECT_TRIGGER_NAME);

            _currentCashAmount += claimedAmount;

            ClaimAnimationStart.SafeInvoke(PlayerResourceType.Cash);

            if (OverrideSortingOrderForAnimatedText)
            {
                SetAnimatedTextLayerOrder();
            }
        }

        private void SetClaimedCashAmount(long claimedCashAmount)
        {
            // Under the current culture's grouping, 250 gives "+250" and 1500 gives, for example,
            // "+1,500".
            _cashAmountClaimText.text = string.Format(CLAIMED_CASH_FORMAT_STRING, claimedCashAmount.ToString("N0"));
        }

        private void SetCashAmount(long cashAmount)
        {
            var cashAmountToString = string.Format(CASH_FORMAT_STRING, cashAmount.ToString("N0"));
            _cashAmountText.text = cashAmountToString;
        }

        public void PlaySpinsClaimed(int claimedSpins)
        {
            IsPlayingSpinsAanimation = true;

            _spinsAmountClaimText.text = string.Format("+{0}", claimedSpins);

            // This follows the same order as cash, tweening from the old total to the new one with
            // EaseOutCubic before _currentSpinsAmount is advanced.
            _spinsTweener.Play(_currentSpinsAmount, (_currentSpinsAmount + claimedSpins), _spinsTweenTime,
                Easing.EaseType.EaseOutCubic);

            _animator.SetTrigger(PLAY_SPINS_CLAIMED_EFFECT_TRIGGER_NAME);

            _currentSpinsAmount += claimedSpins;

            ClaimAnimationStart.SafeInvoke(PlayerResourceType.Spins);

            if (OverrideSortingOrderForAnimatedText)
            {
                SetAnimatedTextLayerOrder();
            }
        }

        private void OnSpinsTweenerValueChanged(float currentValue)
        {
            // The tweener reports floats and the cast truncates toward zero, so 7.9 shows as 7
            // until the value reaches 8.
            _spinsAmountText.text = ((int) currentValue).ToString();
        }

        #region Shields animations

        /// <summary>
        /// It writes no claim text and changes no total, and it raises
        /// CantClaimShieldAnimationStart rather than ClaimAnimationStart.
        /// </summary>
        public void PlayImpossibleToClaimShieldAnimation()
        {
            _animator.SetTrigger(PLAY_CANT_CLAIM_SHIELD_ANIMATION);

            CantClaimShieldAnimationStart.SafeInvoke();

            if (OverrideSortingOrderForAnimatedText)
            {
                SetAnimatedTextLayerOrder();
            }
        }

        public void ShowShieldClaimed(int claimedAmount, Action onShieldClaimed)
        {
            // Hide inactive shields
            for (var i = 0; i < claimedAmount; i++)
            {
                GameObject currentShield;
                int currentShieldIndex;
                // Each pass shows the lowest-index inactive shield, plays its particles including
                // children, and calls onShieldClaimed once. With one shield active and
                // claimedAmount 3, indexes 1 and 2 are shown, the third pass finds none and the
                // loop stops, so the callback runs twice.
                if (TryGetNextInactiveShield(out currentShield, out currentShieldIndex))
                {
                    currentShield.SetActive(true);
                    _shieldParticles[currentShieldIndex].Play(true);
                    onShieldClaimed.SafeInvoke();

                    ClaimAnimationStart.SafeInvoke(PlayerResourceType.Shield);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// It scans in index order and returns the first shield whose own active flag is off;
        /// activeSelf ignores parents. A null list or all shields active gives false with a null
        /// shield and index -1.
        /// </summary>
        private bool TryGetNextInactiveShield(out GameObject shield, out int index)
        {
            if(_shieldObjects == null)
            {
                shield = null;
                index = -1;
                return false;
            }

            for (var i = 0; i < _shieldObjects.Count; i++)
            {
                var currentShield = _shieldObjects[i];

                if (!currentShield.activeSelf)
                {
                    shield = currentShield;
                    index = i;

                    return true;
                }
            }

            shield = null;
            index = -1;

            return false;
        }

        private void HideAllShields()
        {
            // _shieldObjects is created in Awake, so before that this method and SetShieldsCount
            // do nothing.
            if (_shieldObjects == null)
            {
                return;
            }

            foreach (var shieldObject in _shieldObjects)
            {
                shieldObject.SetActive(false);
            }
        }

        private void SetShieldsCount(int shieldsCount)
        {
            if (_shieldObjects == null)
            {
                return;
            }

            // It activates shields from index 0 upward, and a count of 0 or less activates none.
            for (int i = 0; i < shieldsCount; i++)
            {
                _shieldObjects[i].SetActive(true);
            }
        }

        #endregion

        #region Daily coins animation

        /// <summary>
        /// Unlike cash and spins, the daily coin total is written to the text at once rather than
        /// tweened, while the trigger carries the visual effect.
        /// </summary>
        public void PlayDailyCoinClaimed(int claimedCoins)
        {
            IsPlayingDailyCoinAnimation = true;

            _dailyCoinsAmountClaimText.text = string.Format("+{0}", claimedCoins);
            _animator.SetTrigger(PLAY_DAILY_COIN_CLAIMED_EFFECT_TEIGGER_NAME);

            _currentDailyCoinsAmount += claimedCoins;
            _dailyCoinsAmountText.text = _currentDailyCoinsAmount.ToString();

            ClaimAnimationStart.SafeInvoke(PlayerResourceType.SlotMachineCoin);

            if (OverrideSortingOrderForAnimatedText)
            {
                SetAnimatedTextLayerOrder();
            }
        }

        #endregion

        #region Stars animation

        /// <summary>
        /// This method sets no IsPlaying flag and does not change the canvas sorting order, and the
        /// total and label update at once.
        /// </summary>
        public void PlayStarsClaimed(int claimedStars)
        {
            _starsCoinsAmountClaimText.text = string.Format("+{0}", claimedStars);
            _animator.SetTrigger(PLAY_STARS_CLAIMED_EFFECT_TEIGGER_NAME);

            _currentStarsAmount += claimedStars;
            _starsAmountText.text = _currentStarsAmount.ToString();

            ClaimAnimationStart.SafeInvoke(PlayerResourceType.Star);
        }

        #endregion

        #region Animation transitions

        /// <summary>
        /// It fires the emergent_stop trigger, and what that interrupts depends on the Animator
        /// controller's transitions.
        /// </summary>
        public void ImmediateStop()
        {
            if (this._animator.gameObject != null)
            {
                this._animator.SetTrigger(PLAY_EMERGENT_STOP_TRANSITION);
            }
        }

        #endregion

        #region Animated text canvas sorting order

        /// <summary>
        /// It turns off overrideSorting and restores the order cached in Awake; being public, it
        /// can also be called from outside the claim-end path.
        /// </summary>
        public void ResetAnimatedTextLayerOrder()
        {
            if (_animatedTextCanvas != null)
            {
                _animatedTextCanvas.overrideSorting = false;
                _animatedTextCanvas.sortingOrder = _defaultAnimatedTextCanvasSortingOrder;
            }
        }

        /// <summary>
        /// It lifts the animated text by enabling overrideSorting with
        /// _sortingOrderForTextDuringAnimation, and its callers reach it only when
        /// OverrideSortingOrderForAnimatedText is true.
        /// </summary>
        private void SetAnimatedTextLayerOrder()
        {
            _animatedTextCanvas.overrideSorting = true;
            _animatedTextCanvas.sortingOrder = _sortingOrderForTextDuringAnimation;
        }

        #endregion
    }
}
