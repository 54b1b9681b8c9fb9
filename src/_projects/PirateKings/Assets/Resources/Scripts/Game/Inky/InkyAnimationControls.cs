/*
 * Drives Inky's Animator and water splash from game events while auto-spin is in use. Start
 * destroys the object unless four login flags all allow the feature. Otherwise it subscribes to
 * auto-spin on/off, wheel spin start, wheel result effects, news processing and cannon hiding.
 * Most reactions only set Animator triggers. Many of them are gated on the Animator's
 * IsFullyVisible bool and on whether auto-spin is running. Entrance and exit also run timed foam
 * effects on InkyWaterEffect.
 */
using System;
using MideRel;
using UnityEngine;

namespace PirateKings.Inky
{
    public class InkyAnimationControls : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Every trigger and parameter string below must match a parameter name in the Animator
        /// controller. SetTrigger and GetBool find their parameters by these strings.
        /// </summary>
        public const string ANIMATION_TRIGGER_RELEASE_INKY_FROM_WATER = "ReleaseInkyFromWaterAfterAttack";

        public const string ANIMATION_TRIGGER_ENTER = "Enter";
        public const string ANIMATION_TRIGGER_EXIT = "Exit";
        public const string ANIMATION_TRIGGER_TEND_TO_SELECT_IDLE = "TendToSelectIdle";

        public const string ANIMATION_ACTION_TRIGGER_GOT_SPINS = "OnSpins";
        public const string ANIMATION_ACTION_TRIGGER_GOT_SHIELD = "OnShield";
        public const string ANIMATION_ACTION_TRIGGER_GOT_STEAL = "OnSteal";
        public const string ANIMATION_ACTION_TRIGGER_GOT_ATTACK = "OnAttack";
        public const string ANIMATION_ACTION_TRIGGER_GOT_NEWS = "GotNews";
        /// <summary>
        /// Appended to an action trigger, so that SetActionTrigget fires both "OnSpins" and
        /// "OnSpinsResult", for example.
        /// </summary>
        public const string ANIMATION_ACTION_TRIGGER_ADDITIONAL_SUFFIX = "Result";

        public const string ANIMATION_PARAMETER_IS_FULLY_VISIBLE = "IsFullyVisible";

        /// <summary>
        /// Entrance foam starts 0.5 seconds after auto-spin activates and then plays for 1.5
        /// seconds. TimedPlay waits with WaitForSeconds, so these values are seconds.
        /// </summary>
        public const float WATER_EFFECT_ENTRANCE_PREDELAY = 0.5f;
        public const float WATER_EFFECT_ENTRANCE_DURATION = 1.5f;

        /// <summary>
        /// Exit foam starts at once, because a zero pre-delay skips the wait, and then plays for
        /// half a second.
        /// </summary>
        public const float WATER_EFFECT_EXIT_PREDELAY = 0f;
        public const float WATER_EFFECT_EXIT_DURATION = 0.5f;

        #endregion

        #region Fields

        [SerializeField] private Animator _animator;
        [SerializeField] private Wheel _wheel;
        [SerializeField] private InkyWaterEffect _inkyWaterEffect;

        private Coroutine _currentPlayCoro;

        #endregion

        #region Unity Events

        /// <summary>
        /// When the feature is off, the object is destroyed before Initialize runs. OnDestroy still
        /// calls CleanUp, but removing handlers that were never added leaves C# events unchanged.
        /// </summary>
        protected void Start()
        {
            if (!IsFeatureEnabled)
            {
                Destroy(gameObject);
                return;
            }

            Initialize();
        }

        protected void OnDestroy()
        {
            CleanUp();
        }

        #endregion

        #region private

        private void Initialize()
        {
            JellyServiceLocator.PirateKingsButton.OnAutoSpinActivate += ButtonOnAutoSpinActivate;
            JellyServiceLocator.PirateKingsButton.OnAutoSpinDeactive += ButtonOnAutoSpinDeactive;

            _wheel.OnSpinStarterd += OnButtonSpinStarted;
            _wheel.OnResultFxStarted += WheelOnResultFxStarted;

            // If news is already initialized, it is processed immediately. Otherwise processing
            // waits for the Initialized event.
            if (NewsManager.Instance.IsInit)
            {
                ProcessNews();
            }
            else
            {
                // Removing the handler before adding it keeps ProcessNews subscribed at most once.
                NewsManager.Instance.Initialized -= ProcessNews;
                NewsManager.Instance.Initialized += ProcessNews;
            }

            CannonAnimations.Instance.CannonBeginsHiding += OnCannonBeginsHiding;
        }

        private void ProcessNews()
        {
            NewsManagerOnProcessNews(NewsManager.Instance.SortedNews, NewsManager.Instance.AmountUnread, NewsManager.Instance.ReceivedWhilePlaying, NewsManager.Instance.TimeSinceLastRead);
        }

        /// <summary>
        /// True only when the Inky flag, the auto-spin flag and both per-platform checks are all
        /// set in the login variables.
        /// </summary>
        private bool IsFeatureEnabled
        {
            get
            {
                LoginResponse loginResponse = LoginResponseContainer.LoginResponse;

                bool inkyPlatformEnabled = OsDetector.OsDetector.IsFeatureEnabledForCurrentPlatform(loginResponse.Variables.autospin_inky_featureflag_android,
                    loginResponse.Variables.autospin_inky_featureflag_ios, loginResponse.Variables.autospin_inky_featureflag_web);
                bool autospinPlatformEnabled = OsDetector.OsDetector.IsFeatureEnabledForCurrentPlatform(loginResponse.Variables.autospin_featureflag_android,
                    loginResponse.Variables.autospin_featureflag_ios, loginResponse.Variables.autospin_featureflag_web);
                return loginResponse.Variables.autospin_inky_enabled &&
                       loginResponse.Variables.auto_spin_enabled &&
                       inkyPlatformEnabled &&
                       autospinPlatformEnabled;
            }
        }

        private void CleanUp()
        {
            JellyServiceLocator.PirateKingsButton.OnAutoSpinActivate -= ButtonOnAutoSpinActivate;
            JellyServiceLocator.PirateKingsButton.OnAutoSpinDeactive -= ButtonOnAutoSpinDeactive;

            _wheel.OnSpinStarterd -= OnButtonSpinStarted;
            _wheel.OnResultFxStarted -= WheelOnResultFxStarted;

            // The Initialized unsubscription is skipped when NewsManager.Instance is null.
            if (NewsManager.Instance != null)
            {
                NewsManager.Instance.Initialized -= ProcessNews;
            }
        }

        /// <summary>
        /// Only acts when news arrived during play and Inky is fully visible. The loop stops at the
        /// first Generic or Steal item. For example, a list of [Attack, Steal] fires GotNews,
        /// [Attack] fires nothing, and an empty array fires nothing.
        /// </summary>
        public void NewsManagerOnProcessNews(INewsItem[] newsItems, int amountUnread, bool receivedWhilePlaying, double timeSinceLastReadNews)
        {
            bool shouldPlayAnimation = receivedWhilePlaying && IsFullyVisible;
            if (!shouldPlayAnimation)
            {
                return;
            }

            bool shouldPlayGotNewsAnimation = false;
            foreach (INewsItem item in newsItems)
            {
                shouldPlayGotNewsAnimation = item.Type == NewsType.Generic || item.Type == NewsType.Steal;
                if (shouldPlayGotNewsAnimation)
                {
                    break;
                }
            }

            if (shouldPlayGotNewsAnimation)
            {
                _animator.SetTrigger(ANIMATION_ACTION_TRIGGER_GOT_NEWS);
            }
        }

        private void ButtonOnAutoSpinActivate()
        {
            PlayEntranceAnimation();
        }

        private void ButtonOnAutoSpinDeactive()
        {
           PlayExitAnimation();
        }

        /// <summary>
        /// Fast spins never trigger the idle reselection. Normal spins trigger it only while Inky
        /// is fully visible.
        /// </summary>
        private void OnButtonSpinStarted(bool isFastSpin)
        {
            if (!isFastSpin && IsFullyVisible)
            {
                _animator.SetTrigger(ANIMATION_TRIGGER_TEND_TO_SELECT_IDLE);
            }
        }

        public void PlayEntranceAnimation()
        {
            _inkyWaterEffect.TimedPlay(WATER_EFFECT_ENTRANCE_PREDELAY, WATER_EFFECT_ENTRANCE_DURATION);
            _animator.SetTrigger(ANIMATION_TRIGGER_ENTER);
        }

        /// <summary>
        /// Clearing a pending TendToSelectIdle first keeps it from firing after the Exit trigger.
        /// </summary>
        public void PlayExitAnimation()
        {
            _animator.ResetTrigger(ANIMATION_TRIGGER_TEND_TO_SELECT_IDLE);
            _animator.SetTrigger(ANIMATION_TRIGGER_EXIT);
            _inkyWaterEffect.TimedPlay(WATER_EFFECT_EXIT_PREDELAY, WATER_EFFECT_EXIT_DURATION);
        }

        /// <summary>
        /// Reads the Animator's bool, so visibility is whatever the controller last set, not a
        /// field kept in this class.
        /// </summary>
        private bool IsFullyVisible
        {
            get
            {
                return _animator.GetBool(ANIMATION_PARAMETER_IS_FULLY_VISIBLE);
            }
        }

        /// <summary>
        /// Sets the base trigger and its "Result" twin. For example, "OnAttack" also sets
        /// "OnAttackResult".
        /// </summary>
        private void SetActionTrigget(string triggerName)
        {
            _animator.SetTrigger(triggerName);
            _animator.SetTrigger(triggerName + ANIMATION_ACTION_TRIGGER_ADDITIONAL_SUFFIX);
        }

        /// <summary>
        /// Ignored unless auto-spin is running. While Inky is not fully visible, only an Attack
        /// result acts: it stops the foam and fires the attack triggers, and every other result is
        /// dropped.
        /// </summary>
        private void WheelOnResultFxStarted(WheelSegmentEconomy result)
        {
            if (!JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
            {
                return;
            }

            if (!IsFullyVisible)
            {
                if (result.EconomyType == WheelEconomyType.Attack)
                {
                    _inkyWaterEffect.Stop();
                    SetActionTrigget(ANIMATION_ACTION_TRIGGER_GOT_ATTACK);
                }

                return;
            }
            
            ProcessWheelResult(result.EconomyType);
        }

        /// <summary>
        /// Also public, so it repeats the auto-spin check. Result types without a case here set no
        /// trigger.
        /// </summary>
        public void ProcessWheelResult(WheelEconomyType resultType)
        {
            if (!JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
            {
                return;
            }

            switch (resultType)
            {
                case WheelEconomyType.Spins:
                    SetActionTrigget(ANIMATION_ACTION_TRIGGER_GOT_SPINS);
                    break;
                case WheelEconomyType.Shield:
                    SetActionTrigget(ANIMATION_ACTION_TRIGGER_GOT_SHIELD);
                    break;
                case WheelEconomyType.Attack:
                    SetActionTrigget(ANIMATION_ACTION_TRIGGER_GOT_ATTACK);
                    break;
                case WheelEconomyType.Steal:
                    SetActionTrigget(ANIMATION_ACTION_TRIGGER_GOT_STEAL);
                    break;
            }
        }

        #region Animation Callbacks

        /// <summary>
        /// Lifts Inky out of the water once the cannon starts hiding, but only during auto-spin.
        /// </summary>
        private void OnCannonBeginsHiding()
        {
            if (!JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
            {
                return;
            }

            _animator.SetTrigger(ANIMATION_TRIGGER_RELEASE_INKY_FROM_WATER);
        }

        #endregion

        #endregion
    }
}
