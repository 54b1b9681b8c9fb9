// Stand-in for UnityEngine.UI.Image: a sprite shown in the UI, simple or filled by an amount; its native size is the sprite's.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public enum Type
		{
			Simple,
			Filled
		}

		public enum FillMethod
		{
			Horizontal,
			Vertical
		}

		[SerializeField]
		private Sprite _sprite;
		[SerializeField]
		private Type _type;
		[SerializeField]
		private FillMethod _fillMethod;
		[SerializeField]
		private float _fillAmount = 1f;

		public Sprite sprite
		{
			get { return _sprite; }
			set
			{
				_sprite = value;
				SetVerticesDirty();
			}
		}

		public Type type
		{
			get { return _type; }
			set
			{
				_type = value;
				SetVerticesDirty();
			}
		}

		public FillMethod fillMethod
		{
			get { return _fillMethod; }
			set
			{
				_fillMethod = value;
				SetVerticesDirty();
			}
		}

		public float fillAmount
		{
			get { return _fillAmount; }
			set
			{
				_fillAmount = Mathf.Clamp01(value);
				SetVerticesDirty();
			}
		}

		public void SetNativeSize()
		{
			if (_sprite == null)
				return;
			rectTransform.sizeDelta = new Vector2(_sprite.rect.width, _sprite.rect.height);
			SetVerticesDirty();
		}
	}
}
