/*
 * Drives one animated bet button through its Animator and reports presses to listeners. A touch
 * only fires the PressButton trigger; the touch event is raised later, when the animator enters
 * the ButtonPressed state, while a release is reported at once. Locking sets IsLocked directly,
 * but unlocking fires a trigger, and IsLocked is cleared only when the animator leaves the
 * ButtonUnlocked state. The state callbacks are rebuilt on each enable and disposed on disable.
 */
using System;
using Experiments.PirateKings.Animation;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Framework.GameElements
{
	public class PirateKingsSpinBetButton : MonoBehaviour, ITouchable
    {
        public event Action OnTouchEvent;
        public event Action OnReleaseEvent;

        private const string BET_BUTTON_PRESSED_ANIMATION_STATE = "ButtonPressed";

        private const string BET_BUTTON_UNLOCK_ANIMATION_STATE = "ButtonUnlocked";

        private const string BET_BUTTON_UNLOCK_ANIMATION_TRIGGER = "UnlockButton";

        private const string BET_BUTTON_PRESS_ANIMATION_TRIGGER = "PressButton";

        private const string BET_BUTTON_RELEASE_ANIMATION_CONDITION = "IsReleased";

        private const string BET_BUTTON_LOCKED_ANIMATION_CONDITION = "IsLocked";

        [SerializeField]
        private Animator _betButtonAnimator;

        private AnimatorEventTriggersController _animatorEventController;

        /// <summary>
        /// Any controller left from an earlier enable is disposed before a new one registers
        /// OnPressButtonEnter against ButtonPressed and OnUnlockButtonExit against ButtonUnlocked.
        /// </summary>
        protected void OnEnable()
        {
            if (_animatorEventController != null)
            {
                _animatorEventController.Dispose();
            }

            AnimatorEventTriggerData[] animationStateTriggersData =
            {
                new AnimatorEventTriggerData(BET_BUTTON_PRESSED_ANIMATION_STATE, OnPressButtonEnter),
                new AnimatorEventTriggerData(BET_BUTTON_UNLOCK_ANIMATION_STATE, null, OnUnlockButtonExit)
            };

            _animatorEventController = new AnimatorEventTriggersController(_betButtonAnimator, animationStateTriggersData);
        }

        protected void OnDisable()
        {
            if (_animatorEventController != null)
            {
                _animatorEventController.Dispose();
            }
        }

        public void OnTouch()
        {
            _betButtonAnimator.SetTrigger(BET_BUTTON_PRESS_ANIMATION_TRIGGER);
        }

        public void OnRelease()
        {
            _betButtonAnimator.SetBool(BET_BUTTON_RELEASE_ANIMATION_CONDITION, true);
            OnReleaseEvent.SafeInvoke();
        }

        public void Lock()
        {
            _betButtonAnimator.SetBool(BET_BUTTON_LOCKED_ANIMATION_CONDITION, true);
        }

        public void Unlock()
        {
            _betButtonAnimator.SetTrigger(BET_BUTTON_UNLOCK_ANIMATION_TRIGGER);
        }

        /// <summary>
        /// Clearing IsReleased here readies the animator for the next OnRelease, which sets it back
        /// to true.
        /// </summary>
        private void OnPressButtonEnter()
        {
            _betButtonAnimator.SetBool(BET_BUTTON_RELEASE_ANIMATION_CONDITION, false);
            OnTouchEvent.SafeInvoke();
        }

        private void OnUnlockButtonExit()
        {
            _betButtonAnimator.SetBool(BET_BUTTON_LOCKED_ANIMATION_CONDITION, false);
        }
    }
}
