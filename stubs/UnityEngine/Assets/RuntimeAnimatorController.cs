// Stand-in for the Unity engine: RuntimeAnimatorController, the state machine asset that an Animator runs: the clips of its
// states, each named after its state, with their events, the behaviours that stand on its states and the state that follows a
// state when its clip ends, as the scene's controller asset holds them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

		public Dictionary<string, StateMachineBehaviour[]> stateBehaviours { get; } = new Dictionary<string, StateMachineBehaviour[]>();

		public Dictionary<string, string> transitions { get; } = new Dictionary<string, string>();
	}
}
