// Stand-in for the Unity engine: AnimatorStateInfo, what an Animator tells of its current state.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(float length, string name = null)
		{
			this.length = length;
			shortNameHash = Animator.StringToHash(name ?? "");
		}

		public float length { get; }

		public int shortNameHash { get; }

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == shortNameHash;
		}
	}
}
