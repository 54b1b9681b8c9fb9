// Stand-in for the Unity engine: AnimatorClipInfo, a clip that an animator's current state plays.
namespace UnityEngine
{
	public struct AnimatorClipInfo
	{
		public AnimatorClipInfo(AnimationClip clip)
		{
			this.clip = clip;
		}

		public AnimationClip clip { get; }
	}
}
