// Stand-in for the Unity engine: RuntimeAnimatorController, the state machine asset that an Animator runs. Its plainest
// form here is its transitions: the state that a trigger (or a Play of a state) leads to; with none, a trigger enters the
// state of its own name; with them, as the scene's controller asset holds them, the clips of its states, each named after
// its state, with their events, the behaviours that stand on a state, the state that follows a state when its clip ends,
// and its entry state, which the animator plays when it starts running.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public Dictionary<string, string> transitions { get; } = new Dictionary<string, string>();

		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

		public Dictionary<string, StateMachineBehaviour[]> stateBehaviours { get; } = new Dictionary<string, StateMachineBehaviour[]>();

		public Dictionary<string, string> nextStates { get; } = new Dictionary<string, string>();

		public string entryState { get; set; }
	}
}
