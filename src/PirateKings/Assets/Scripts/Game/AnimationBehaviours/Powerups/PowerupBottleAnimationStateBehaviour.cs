using MideRel;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Game.AnimationBehaviours.Powerups
{
    public class PowerupBottleAnimationStateBehaviour : StateMachineBehaviour
    {
        [SerializeField]
        private PowerupBottleAnimationState _state;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            JellyServiceLocator.AnimationsEventBus.ReportPowerupAnimationStateCompleted(_state);
        }
    }
}
