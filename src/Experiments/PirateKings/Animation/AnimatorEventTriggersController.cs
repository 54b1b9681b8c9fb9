using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Experiments.PirateKings.Animation
{
	public class AnimatorEventTriggersController : IDisposable
	{
		private readonly AnimatorEventTrigger[] _triggers;
		private readonly IList<AnimatorEventTriggerData> _triggersData;

		public AnimatorEventTriggersController(Animator animator, IList<AnimatorEventTriggerData> triggersData)
		{
			_triggersData = triggersData;
			_triggers = animator.GetBehaviours<AnimatorEventTrigger>();
			foreach (AnimatorEventTrigger trigger in _triggers)
			{
				trigger.StateEntered += OnStateEntered;
				trigger.StateExited += OnStateExited;
			}
		}

		public void Dispose()
		{
			foreach (AnimatorEventTrigger trigger in _triggers)
			{
				trigger.StateEntered -= OnStateEntered;
				trigger.StateExited -= OnStateExited;
			}
		}

		private void OnStateEntered(AnimatorStateInfo state)
		{
			foreach (AnimatorEventTriggerData data in _triggersData.Where(d => state.IsName(d.StateName) && d.OnStateEnter != null).ToArray())
				data.OnStateEnter();
		}

		private void OnStateExited(AnimatorStateInfo state)
		{
			foreach (AnimatorEventTriggerData data in _triggersData.Where(d => state.IsName(d.StateName) && d.OnStateExit != null).ToArray())
				data.OnStateExit();
		}
	}
}
