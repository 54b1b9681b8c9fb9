/*
 * Uses the overload of OnStateExit that also takes an AnimatorControllerPlayable. On exit it calls
 * the base and then raises FadeInEnded through SafeInvoke.
 */
using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.Experimental.Director;

namespace PirateKings.Framework.Behaviours
{
	public class TextMessageFadeInEnd : StateMachineBehaviour
	{
		public event Action FadeInEnded;

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
		{
			base.OnStateExit(animator, stateInfo, layerIndex, controller);
			FadeInEnded.SafeInvoke();
		}
	}
}
