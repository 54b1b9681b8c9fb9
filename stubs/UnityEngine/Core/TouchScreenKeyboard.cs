// Stand-in for the Unity engine: TouchScreenKeyboard, the phone's on-screen keyboard (the host types for it).
namespace UnityEngine
{
	public static class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
	}
}
