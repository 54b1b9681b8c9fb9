// Stand-in for the Unity engine: RuntimeAnimatorController, the state machine asset that an Animator runs: the clips of its
// states, each named after its state, with their events, as the scene's controller asset holds them.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}
}
