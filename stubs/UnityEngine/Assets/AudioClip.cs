// Stand-in for the Unity engine: AudioClip, a sound of a given length.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}
}
