// Stand-in for the Unity engine: RuntimeAnimatorController, the state machine asset that an Animator runs. Only what the
// stand-in Animator uses of it is kept: the entry state, which the animator plays when it starts running, the state that
// each trigger leads to (a trigger it doesn't list leads to a state of the trigger's own name), and the state that a kind
// of behaviour stands on (a kind it doesn't list stands on the layer, hearing every state).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public string EntryState;

		public readonly Dictionary<string, string> StateOfTrigger = new Dictionary<string, string>();

		public readonly Dictionary<Type, string> StateOfBehaviour = new Dictionary<Type, string>();
	}
}
