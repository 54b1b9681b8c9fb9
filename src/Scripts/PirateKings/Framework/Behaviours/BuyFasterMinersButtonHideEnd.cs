/*
 * Animator state behaviour that raises ButtonIsHidden, through SafeInvoke, whenever the animator
 * leaves the state it is attached to.
 */
using MideRel.Extensions;
using System;
using UnityEngine;

namespace PirateKings.Framework.Behaviours
{
	public class BuyFasterMinersButtonHideEnd : StateMachineBehaviour
	{
		public event Action ButtonIsHidden;

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			ButtonIsHidden.SafeInvoke();
		}
	}
}
