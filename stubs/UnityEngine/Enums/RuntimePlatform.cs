// Stand-in for UnityEngine.RuntimePlatform: the platforms the code tells apart.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		OSXWebPlayer,
		WindowsPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
		WebGLPlayer
	}
}
