/*
 * Store button that cycles through powerup icons and countdown timers. A repeating timer raises
 * SwitchPeriodOver every few seconds. DisplayPowerup, called from outside, moves the old icon and
 * time onto an overlay, puts the new ones on the active image and stopwatch, and fires an animator
 * trigger for the cross-fade. The view also exposes its anchored position, its starting X and its
 * interactability for outside layout code.
 */
using System;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    public class PowerupsIndicatorView : View
    {
        public event Action IndicatorClicked;
        public event Action SwitchPeriodOver;
        
        [SerializeField] 
        private Image _openStoreButtonImage;
        
        [SerializeField] 
        private Image _switchPowerupOverlayImage;

        [SerializeField]
        private Sprite _defaultButtonSprite;
        
        [SerializeField]
        private Animator _overlayImageAnimator;
        
        [SerializeField]
        private CanvasGroup _activePowerupStopWatchCanvasGroup;
        
        [SerializeField]
        private StopWatch _activePowerupStopWatch;
        
        [SerializeField]
        private CanvasGroup _overlayPowerupStopWatchCanvasGroup;
        
        [SerializeField]
        private StopWatch _overlayPowerupStopWatch;

        [SerializeField]
        private Image _woodenBackgroundImage;

        [SerializeField]
        private CanvasGroup _canvasGroup;
        
        /// <summary>
        /// These trigger names must match parameters on the overlay animator's controller.
        /// </summary>
        private const string SWITCH_POWERUPS_IMAGES_AND_TIMERS_TRIGGER_NAME = "switch_images_and_timers";
        private const string SWITCH_POWERUPS_IMAGES_ONLY_TRIGGER_NAME = "switch_images_only";

        /// <summary>
        /// Seconds between SwitchPeriodOver events; used as the repeat rate in
        /// ResetAndStartSwitchTimer.
        /// </summary>
        [SerializeField]
        private int _indicatorSwitchPeriod = 3;
        
        private TimedPowerup _currentlyDisplayedPowerup;
        private RectTransform _selfRectTransform;
        
        /// <summary>
        /// Starts as SpinCap. Start also marks the default as shown, so a default SpinCap request
        /// is ignored until something else has been displayed.
        /// </summary>
        private PowerupType _lastDisplayedPowerup = PowerupType.SpinCap;
        private float _viewInitialXPosition;
        private bool _isIconVisibleAnimationParam;

        protected override void Awake()
        {
            base.Awake();
            // Cached here so the position accessors work from Start onwards.
            _selfRectTransform = GetComponent<RectTransform>();
        }

        protected override void Start()
        {
            base.Start();

            IsDefaultPowerup = true;
            // Starting X, exposed through InitialXPosition; it stays 0 until Start runs.
            _viewInitialXPosition = AnchoredPosition.x;
            // The first switch fires after 0.1 seconds, then every _indicatorSwitchPeriod seconds.
            ResetAndStartSwitchTimer(0.1f);
        }
        
        public void ResetAndStartSwitchTimer(float delay)
        {
            // Cancelling first keeps only one repeating invoke, so a second call does not double
            // the event rate. Both calls find the method by its name string, so renaming
            // OnSwitchPowerupPeriod breaks the timer.
            CancelInvoke("OnSwitchPowerupPeriod");
            InvokeRepeating("OnSwitchPowerupPeriod", delay, _indicatorSwitchPeriod);
        }

        private void CancelSwitchTimer()
        {
            // Stops the repeating switch timer without restarting it.
            CancelInvoke("OnSwitchPowerupPeriod");
        }

        public void OnIndicatorClicked()
        {
            IndicatorClicked.SafeInvoke();
        }

        private void OnSwitchPowerupPeriod()
        {
            SwitchPeriodOver.SafeInvoke();
        }

        public void DisplayPowerup(Sprite sprite, PowerupType type, bool isDefault, int remainingSeconds, int prevRemainingSeconds)
        {
            // Skips a redundant cross-fade. With the default SpinCap shown, another default
            // SpinCap request returns here, while a non-default SpinCap or a default of another
            // type goes through.
            bool shouldReject = 
                isDefault &&
                IsDefaultPowerup &&
                _lastDisplayedPowerup == type;

            if (shouldReject)
            {
                return;
            }

            IsDefaultPowerup = isDefault;
            _lastDisplayedPowerup = type;

            // The sprite now on the button becomes the outgoing overlay image.
            SwitchActiveImageWithOverlayImage(_openStoreButtonImage.sprite, sprite);
            SwitchActiveTimerWithOverlay(prevRemainingSeconds, remainingSeconds);
            PlayFadeInOutAnimation(true);
        }

        private void SwitchActiveImageWithOverlayImage(Sprite imageForFadeout, Sprite imageForFadein)
        {
            // The overlay gets the old sprite at full alpha, ready for the animator to fade out.
            _switchPowerupOverlayImage.sprite = imageForFadeout;
            Color c = _switchPowerupOverlayImage.color;
            c.a = 1;
            _switchPowerupOverlayImage.color = c;

            _openStoreButtonImage.sprite = imageForFadein;
        }

        private void SwitchActiveTimerWithOverlay(int remainingSecondsForFadeout, int remainingSecondsForFadein)
        {
            // The old time goes on the overlay stopwatch at alpha 1 and the new time on the active
            // stopwatch at alpha 0; these are the starting values for the timer cross-fade.
            _overlayPowerupStopWatch.SetRemainingSeconds(remainingSecondsForFadeout);
            _overlayPowerupStopWatchCanvasGroup.alpha = 1;

            _activePowerupStopWatch.SetRemainingSeconds(remainingSecondsForFadein);
            _activePowerupStopWatchCanvasGroup.alpha = 0;
        }  

        public void PlayFadeInOutAnimation(bool fadeInOutTimer)
        {
            // true also cross-fades the timers, false only the images; DisplayPowerup always
            // passes true.
            if (fadeInOutTimer)
            {
                _overlayImageAnimator.SetTrigger(SWITCH_POWERUPS_IMAGES_AND_TIMERS_TRIGGER_NAME);
            }
            else
            {
                _overlayImageAnimator.SetTrigger(SWITCH_POWERUPS_IMAGES_ONLY_TRIGGER_NAME);
            }
        }

        public void SetAnchoredPosition(Vector2 newAnchoredPosition)
        {
            _selfRectTransform.anchoredPosition = newAnchoredPosition;
        }

        public void SetInteractable(bool isInteractable)
        {
            // Only turns input on or off; the indicator's visibility is left as it is.
            _canvasGroup.interactable = isInteractable;
        }

        #region Properties

        public Vector2 AnchoredPosition => _selfRectTransform.anchoredPosition;

        public float InitialXPosition => _viewInitialXPosition;

        public int IndicatorSwitchPeriod => _indicatorSwitchPeriod;

        /// <summary>
        /// Set true in Start and updated on every accepted DisplayPowerup call.
        /// </summary>
        public bool IsDefaultPowerup { get; private set; }

        /// <summary>
        /// Type of the last accepted powerup, which is not always the one currently shown.
        /// </summary>
        public PowerupType CurrentPowerup => _lastDisplayedPowerup;

        public Sprite DefaultButtonSprite => _defaultButtonSprite;
        
        #endregion
    }
}
