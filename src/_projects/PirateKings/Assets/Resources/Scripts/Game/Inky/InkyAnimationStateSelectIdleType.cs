/*
 * On entering its Animator state, sets the IsFastSpin bool from the fast-spin rule for the current
 * spin count, letting the controller pick an idle variant.
 */
using UnityEngine;

namespace PirateKings.Inky
{
    public class InkyAnimationStateSelectIdleType :StateMachineBehaviour
    {
        #region Constants

        public const string IsFastSpinVariableName = "IsFastSpin";

        #endregion

        #region Public 

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            int spinsCount = GameManager.Instance.Spins;
            bool shouldSpinFast = MideRel.JellyServiceLocator.FastSpinController.ShouldSpinFast(spinsCount);

            animator.SetBool(IsFastSpinVariableName, shouldSpinFast);
            // Clears the trigger that led into this state so that it cannot fire a second time.
            animator.ResetTrigger(InkyAnimationControls.ANIMATION_TRIGGER_TEND_TO_SELECT_IDLE);
        }

        #endregion
    }
}
