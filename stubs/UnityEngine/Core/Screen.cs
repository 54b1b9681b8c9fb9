// Stand-in for the Unity engine: Screen, a phone's portrait screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1080;

		public static int height { get; set; } = 1920;

		public static float dpi { get; set; } = 420f;

		public static int sleepTimeout { get; set; }
	}
}
