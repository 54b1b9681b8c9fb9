// Stand-in for the Unity engine: SpriteRenderer, keeping its sprite and colour.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		[field: SerializeField]
		public Sprite sprite { get; set; }

		[field: SerializeField]
		public Color color { get; set; } = Color.white;
	}
}
