// Stand-in for UnityEngine.UI.RawImage: a texture shown in the UI.
namespace UnityEngine.UI
{
	public class RawImage : Graphic
	{
		[SerializeField]
		private Texture _texture;

		public Texture texture
		{
			get { return _texture; }
			set
			{
				_texture = value;
				SetVerticesDirty();
			}
		}
	}
}
