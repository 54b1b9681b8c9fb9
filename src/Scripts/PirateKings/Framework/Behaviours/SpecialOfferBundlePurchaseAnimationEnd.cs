/*
 * Raises End through SafeInvoke whenever the animator leaves the state this behaviour is attached
 * to. This signals that the purchase animation has finished.
 */
using System;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Framework.Behaviours
{
	public class SpecialOfferBundlePurchaseAnimationEnd : StateMachineBehaviour
	{
		public event Action End;

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			End.SafeInvoke();
		}
	}
}
