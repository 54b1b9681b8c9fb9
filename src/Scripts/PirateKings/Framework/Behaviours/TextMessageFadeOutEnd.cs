/*
 * Like the fade-in behaviour, it handles the OnStateExit overload that also takes an
 * AnimatorControllerPlayable. On exit it calls the base and then raises FadeOutEnded through
 * SafeInvoke.
 */
using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.Experimental.Director;

namespace PirateKings.Framework.Behaviours
{
	public class TextMessageFadeOutEnd : StateMachineBehaviour
	{
		public event Action FadeOutEnded;

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
		{
			base.OnStateExit(animator, stateInfo, layerIndex, controller);
			FadeOutEnded.SafeInvoke();
		}

	}
}
