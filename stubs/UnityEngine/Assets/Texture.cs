// Stand-in for the Unity engine: Texture, an image of a given size.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }

		public int height { get; protected set; }
	}
}
