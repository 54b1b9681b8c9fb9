// Stand-in for the Unity engine: RuntimeAnimatorController, the state machine asset that an Animator runs. Its plainest
// form here is its transitions: the state that a trigger (or a Play of a state) leads to; with none, a trigger enters the
// state of its own name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public Dictionary<string, string> transitions { get; } = new Dictionary<string, string>();
	}
}
