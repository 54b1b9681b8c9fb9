// Stand-in for the Unity engine: RuntimeAnimatorController, the state machine asset that an Animator runs.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}
}
