using System;
using UnityEngine;

namespace Experiments.PirateKings.Animation
{
	public class AnimatorEventTrigger : StateMachineBehaviour
	{
		public event Action<AnimatorStateInfo> StateEntered;
		public event Action<AnimatorStateInfo> StateExited;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (StateEntered != null)
				StateEntered(stateInfo);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (StateExited != null)
				StateExited(stateInfo);
		}
	}
}
