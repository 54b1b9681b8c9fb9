using System;

namespace Experiments.PirateKings.Animation
{
	public class AnimatorEventTriggerData
	{
		public AnimatorEventTriggerData(string stateName, Action onStateEnter, Action onStateExit = null)
		{
			StateName = stateName;
			OnStateEnter = onStateEnter;
			OnStateExit = onStateExit;
		}

		public string StateName { get; private set; }
		public Action OnStateEnter { get; private set; }
		public Action OnStateExit { get; private set; }
	}
}
