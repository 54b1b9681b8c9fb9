// Stand-in for the Unity engine: AnimationClip, an animation of a given length.
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;

		/// <summary>Poses the object as the clip does at the time; the stand-in's clips hold no curves, so nothing moves.</summary>
		public void SampleAnimation(GameObject go, float time)
		{
		}
	}
}
