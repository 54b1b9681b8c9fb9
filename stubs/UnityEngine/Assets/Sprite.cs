// Stand-in for the Unity engine: Sprite, a rectangle of a texture with a pivot.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Texture2D _texture;
		private Vector2 _pivot;

		/// <summary>Its texture; a sprite made as a placeholder gets a blank one of its size.</summary>
		public Texture2D texture => _texture ?? (_texture = new Texture2D((int)rect.width, (int)rect.height) { name = name });

		public Rect rect { get; private set; }

		public Rect textureRect => rect;

		public Vector2 pivot => _pivot;

		/// <summary>Its box in world units, at Unity's 100 pixels a unit, around its pivot.</summary>
		public Bounds bounds => new Bounds(new Vector3(rect.width / 2f - _pivot.x, rect.height / 2f - _pivot.y, 0f) / 100f, new Vector3(rect.width, rect.height, 0f) / 100f);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { _texture = texture, rect = rect, _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture != null ? texture.name : "" };
		}
	}
}
