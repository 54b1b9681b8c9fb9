// Stand-in for the Unity engine: AnimatorControllerPlayable, the playable of an animator's controller, handed to behaviours.
namespace UnityEngine.Experimental.Director
{
	public struct AnimatorControllerPlayable
	{
	}
}
