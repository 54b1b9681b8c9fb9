/*
 * Tournament counter that shows the player's points, a remaining-time text and a finished state,
 * with sprites taken from TournamentVisualData. Point changes are animated by a ValueToTween,
 * which writes each tween value into the text and plays a tick sound whenever the displayed
 * integer changes. Visibility is stored only in the visibility animator's IsVisible bool, so Show,
 * Hide and click handling all read the animator state. Clicks are forwarded through Click only
 * while the counter is visible.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Helpers;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views {
    public class TournamentCounterView : View {
        #region Messages

        protected override void Awake() {
            base.Awake();
            // Subscribed here and removed in OnDestroy, so tween updates stop reaching the text
            // once the view is gone.
            _runningTextTween.OnValueChanged += OnValueTweenChanged;
        }

        protected override void OnDestroy() {
            if (_runningTextTween != null) {
                _runningTextTween.OnValueChanged -= OnValueTweenChanged;
            }

            base.OnDestroy();
        }

        #endregion

        #region Constants

        private const string IS_VISIBLE_ANIMATION_PARAM_NAME = "IsVisible";
        private const string BOUNCE_SKULL_TRIGGER_NAME = "bounce_skull";
        private const string BEGIN_BOUNCING_TRIGGER_NAME = "BeginBouncing";
        private const string STOP_BOUNCING_TRIGGER_NAME = "StopBouncing";

        private const string FINISHED_TEXT = "Ended";

        #endregion

        #region Public Methods

        public void UpdateAssets(TournamentVisualData tournamentVisualData) {
            // A null data object leaves the current sprites unchanged.
            if (tournamentVisualData == null) {
                return;
            }
            
            _counterBackground.sprite = tournamentVisualData.CounterBackground;
            _counterTimerBackground.sprite = tournamentVisualData.CounterTimerBackground;
            _counterTimerEndedBackground.sprite = tournamentVisualData.CounterTimerBackground;
            _counterPointsImage.sprite = tournamentVisualData.PointsSmallSprite;
        }

        public void OnCounterClick() {
            if (IsHidden) {
                return;
            }

            Click.SafeInvoke();
        }

        public void SetInitialState(long points) {
            // Only the text is set here. _currentTournamentPoints keeps its last tween value,
            // which starts at 0, so a later tween ticks on its first differing value.
            _tournamentPointsText.text = points.ToString();
        }

        /// <summary>
        /// Replaces the points with the fixed finished label, starts the bar bouncing and reveals
        /// the checkout container.
        /// </summary>
        public void SetTournamentFinishedState(){
            _tournamentPointsText.text = FINISHED_TEXT;
            _counterBarAnimator.SetTrigger(BEGIN_BOUNCING_TRIGGER_NAME);
            _checkoutContainer.SetActive(true);
        }

        public void UpdateTimer(double remainingSeconds){
            // The timer object is switched on the first time a remaining time arrives while it is
            // inactive.
            if (_timerGameObject != null && !_timerGameObject.activeInHierarchy) {
                _timerGameObject.SetActive(true);
            }
            
            // The int cast drops the fraction, so 59.9 seconds is formatted as 59.
            _timerText.text = TimersTimeDefaultFormatHelper.GetFormatedTime((int)remainingSeconds);
        }

        public void PlayPointsConsumed(int fromPoints, int toPoints) {
            // Tweens from fromPoints to toPoints over _runningCounterTime seconds with quartic
            // ease-out.
            _runningTextTween.Play(fromPoints, toPoints, _runningCounterTime, Easing.EaseType.easeOutQuart);
        }

        private void OnValueTweenChanged(float currentValue) {
            // The value is truncated, so frames at 104.2 and 104.8 both display 104, and only the
            // first of them can play a tick.
            var currentRoundedValue = (int) currentValue;
            _tournamentPointsText.text = currentRoundedValue.ToString();

            if (HasTournamentPointsValueChanged(currentRoundedValue)) {
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.ChristmasTournamentCounterTick);
            }
        }

        public void Show() {
            if (IsVisible) {
                return;
            }

            _visibilityAnimator.SetBool(IS_VISIBLE_ANIMATION_PARAM_NAME, true);
        }

        public void Hide() {
            if (IsHidden) {
                return;
            }

            _visibilityAnimator.SetBool(IS_VISIBLE_ANIMATION_PARAM_NAME, false);
        }

        public void BounceSkull() {
        }

        private bool HasTournamentPointsValueChanged(int currentValue) {
            // Compares against the last displayed value and then stores the new one, so it returns
            // true once for each change in the displayed integer.
            var hasValueChanged = _currentTournamentPoints != currentValue;
            _currentTournamentPoints = currentValue;
            return hasValueChanged;
        }

        #endregion

        #region Properties

        private bool IsHidden => !IsVisible;

        public bool IsVisible => _visibilityAnimator.GetBool(IS_VISIBLE_ANIMATION_PARAM_NAME);

        #endregion

        #region Editor Members

        [Header("Counter UI")] [SerializeField]
        private Image _counterBackground;

        [SerializeField] private Image _counterTimerBackground;
        [SerializeField] private Image _counterTimerEndedBackground;
        [SerializeField] private Image _counterPointsImage;

        [Header("Counter Content")] [SerializeField]
        private TextMeshProUGUI _tournamentPointsText;

        /// <summary>
        /// Limits the inspector value to between 0.1 and 3 seconds.
        /// </summary>
        [SerializeField] [Range(0.1f, 3f)] private float _runningCounterTime = 0.5f;

        [SerializeField] private Animator _visibilityAnimator;
        [SerializeField] private Animator _counterBarAnimator;
        [SerializeField] private ValueToTween _runningTextTween;
        [SerializeField] private GameObject _timerGameObject;
        [SerializeField] private GameObject _checkoutContainer;

        [SerializeField] private TextMeshProUGUI _timerText;
        
        private int _currentTournamentPoints;

        #endregion

        #region Events

        public event Action Click;

        #endregion
    }
}
