// Stand-in for UnityEngine.UI.ScrollRect: a scroll position that moves its content within the view.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[SerializeField]
		private RectTransform _content;
		[SerializeField]
		private float _verticalNormalizedPosition = 1f;

		public float verticalNormalizedPosition
		{
			get { return _verticalNormalizedPosition; }
			set
			{
				_verticalNormalizedPosition = Mathf.Clamp01(value);
				if (_content == null || _content == transform)
					return;
				float range = Mathf.Max(0f, _content.rect.height - ((RectTransform)transform).rect.height);
				_content.anchoredPosition = new Vector2(_content.anchoredPosition.x, (1f - _verticalNormalizedPosition) * range);
			}
		}
	}
}
