/*
 * Raises PickAxeAnimationEnded through SafeInvoke whenever the animator leaves the state this
 * behaviour is attached to.
 */
using System;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Framework.Behaviours
{
	public class PickAxeAnimationEndedBehavior : StateMachineBehaviour
	{
		public event Action PickAxeAnimationEnded;

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			PickAxeAnimationEnded.SafeInvoke();
		}
	}
}
