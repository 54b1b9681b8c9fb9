/*
 * Plays the tournament skull effect. TournamentSkullToPointerEffect starts the wheel special
 * effects, writes the points text (25 becomes "+25"), fires the skull animation trigger and
 * returns the caller's promise. Awake registers a callback on the skull_reached_counter animator
 * state; when that state is reached, the stored promise is resolved, so the caller's continuation
 * waits for the animation. The three public sound methods keep no state and each plays a single
 * effect.
 */
using Experiments.PirateKings.Animation;

using RSG;

using TMPro;

using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Views.Tournaments
{
    public class UpdateTournamentCounterFxController : MonoBehaviour
    {
        private const string SKULL_REACHED_COUNTER_STATE_NAME = "skull_reached_counter";
        private const string PLAY_SKULL_ANIMATION_TRIGGER_NAME = "play_skull_animation";
        private const string RECEIVED_POINTS_AMOUNT_FORMAT_STRING = "+{0}";

        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private SpecialWinEffect[] _wheelSpecialEffects;
        [SerializeField]
        private TextMeshProUGUI _receivedPointsText;
        private AnimatorEventTriggersController _animatorEventController;
        /// <summary>
        /// Set on each effect call; a later call replaces it, so only the latest promise is
        /// resolved by the state callback.
        /// </summary>
        private Promise _tournamentSkullAnimationEndPromise;

        private void Awake()
        {
            // Only one animator state is watched, and reaching it is what ends the effect.
            var animatorEventTriggers = new AnimatorEventTriggerData[]
            {
                new AnimatorEventTriggerData(SKULL_REACHED_COUNTER_STATE_NAME, null, OnSkullReachedCounter)
            };
            _animatorEventController = new AnimatorEventTriggersController(_animator, animatorEventTriggers);
        }
        
        /// <summary>
        /// The check keeps destruction from failing when the trigger controller was never built.
        /// </summary>
        private void OnDestroy()
        {
            if(_animatorEventController != null)
            {
                _animatorEventController.Dispose();
            }
        }

        /// <summary>
        /// The promise returned is the same one passed in, so the caller may keep its own
        /// reference; it resolves only once the animator reaches the watched state.
        /// </summary>
        public IPromise TournamentSkullToPointerEffect(int pointsAmount, Promise promise)
        {
            _tournamentSkullAnimationEndPromise = promise;
            PlaySpecialWheelEffects();
            _receivedPointsText.text = string.Format(RECEIVED_POINTS_AMOUNT_FORMAT_STRING, pointsAmount);
            _animator.SetTrigger(PLAY_SKULL_ANIMATION_TRIGGER_NAME);

            return _tournamentSkullAnimationEndPromise;
        }

        private void PlaySpecialWheelEffects()
        {
            // An unassigned effects array is skipped instead of iterated.
            if(_wheelSpecialEffects == null)
            {
                return;
            }

            foreach(var wheelSpecialEffect in _wheelSpecialEffects)
            {
                wheelSpecialEffect.PlayEffect();
            }
        }
        
        private void OnSkullReachedCounter()
        {
            // The watched state can be reached before any effect call has stored a promise; then
            // nothing is resolved.
            if(_tournamentSkullAnimationEndPromise == null)
            {
                return;
            }

            _tournamentSkullAnimationEndPromise.Resolve();
        }

        public void OnSkullAppears()
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.GenericTournamentSkullAppear);
        }

        public void OnSkullBeginFlight()
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ChristmasTournamentSkullFlight);
        }

        public void OnSkullBounce()
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ChristmasTournamentSkullBounce);
        }
    }
}
