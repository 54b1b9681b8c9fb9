using System;
using UnityEngine;

namespace Experiments.PirateKings.Animation
{
	public class AnimatorEventTrigger : StateMachineBehaviour
	{
		[SerializeField]
		private string _stateName;

		public event Action<string> StateEntered;
		public event Action<string> StateExited;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (StateEntered != null)
				StateEntered(_stateName);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (StateExited != null)
				StateExited(_stateName);
		}
	}
}
