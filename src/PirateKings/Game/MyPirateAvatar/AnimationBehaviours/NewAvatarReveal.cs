using UnityEngine;
using MideRel;

namespace PirateKings.Game.MyPirateAvatar.AnimationBehaviours
{
    public class NewAvatarReveal : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            JellyServiceLocator.AnimationsEventBus.ReportAvatarRevealAnimationFinished();
        }
    }
}
