/*
 * Animator state behaviour that raises Ended on state exit, passing the resource type set in the
 * inspector. A single listener can then tell which resource's status-bar animation finished.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes.Store;
using UnityEngine;

namespace PirateKings.Framework.Behaviours
{
	public class PlayerResourcesStatusBarUpdateAnimationEnded : StateMachineBehaviour
	{
		[SerializeField]
		public PlayerResourceType _giftType;

		public event Action<PlayerResourceType> Ended;

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			Ended.SafeInvoke(_giftType);
		}
	}
}
