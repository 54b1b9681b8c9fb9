// Stand-in for the Unity engine: QualitySettings, keeping what the code sets.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}
}
