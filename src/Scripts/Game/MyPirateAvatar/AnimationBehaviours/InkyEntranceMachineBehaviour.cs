/*
 * Reports Inky's entrance on the animations event bus each time the Animator enters the state this
 * behaviour is attached to.
 */
using UnityEngine;
using MideRel;

namespace PirateKings.Game.MyPirateAvatar.AnimationBehaviours
{
    public class InkyEntranceMachineBehaviour : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            JellyServiceLocator.AnimationsEventBus.ReportInkyEntrance();
        }
    }
}
