// Stand-in for UnityEngine.TextureFormat: the pixel formats the code creates textures in.
namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}
}
