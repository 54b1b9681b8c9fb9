using System;
using UnityEngine;

namespace Experiments.PirateKings.Animation
{
	public class AnimatorEventTrigger : StateMachineBehaviour
	{
		public event Action<int> StateEntered;
		public event Action<int> StateExited;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (StateEntered != null)
				StateEntered(stateInfo.shortNameHash);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (StateExited != null)
				StateExited(stateInfo.shortNameHash);
		}
	}
}
