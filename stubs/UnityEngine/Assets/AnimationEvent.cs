// Stand-in for the Unity engine: AnimationEvent, a message that a clip sends to its GameObject at a time.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }

		public float time { get; set; }
	}
}
