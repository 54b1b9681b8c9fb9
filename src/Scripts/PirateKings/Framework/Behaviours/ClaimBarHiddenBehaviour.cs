/*
 * Animator state behaviour that relays entering and leaving its attached state as the StateEntered
 * and StateExited events. Each is raised through SafeInvoke.
 */
using System;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Framework.Behaviours
{
	public class ClaimBarHiddenBehaviour : StateMachineBehaviour
	{
		public event Action StateEntered;
		public event Action StateExited;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			StateEntered.SafeInvoke();
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			StateExited.SafeInvoke();
		}
	}
}
