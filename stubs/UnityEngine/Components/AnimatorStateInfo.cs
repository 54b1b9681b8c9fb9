// Stand-in for the Unity engine: AnimatorStateInfo, what an Animator tells of its current state.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(float length)
		{
			this.length = length;
		}

		public float length { get; }
	}
}
