// Stand-in for the Unity engine: Mesh, keeping its texture coordinates.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Vector2[] uv { get; set; } = new Vector2[0];
	}
}
