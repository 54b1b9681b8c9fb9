// Stand-in for the Unity engine: RuntimeAnimatorController, the state machine asset that an Animator runs. Its plainest
// form here is its transitions: the state that a trigger (or a Play of a state) leads to; with none, a trigger enters the
// state of its own name. Besides, its entry state, which the animator plays when it starts running, and the state that a
// kind of behaviour stands on (a kind it doesn't name stands on the layer).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public Dictionary<string, string> transitions { get; } = new Dictionary<string, string>();

		public string entryState { get; set; }

		public Dictionary<Type, string> behaviourStates { get; } = new Dictionary<Type, string>();
	}
}
