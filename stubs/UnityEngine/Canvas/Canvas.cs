// Stand-in for UnityEngine.Canvas: the root of a UI tree, with its render mode and sorting; nothing is drawn.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		private RenderMode _renderMode;
		[SerializeField]
		private bool _overrideSorting;
		[SerializeField]
		private int _sortingOrder;
		[SerializeField]
		private Camera _worldCamera;

		public RenderMode renderMode => _renderMode;

		public Camera worldCamera => _worldCamera;

		public bool overrideSorting
		{
			get { return _overrideSorting; }
			set { _overrideSorting = value; }
		}

		public int sortingOrder
		{
			get { return _sortingOrder; }
			set { _sortingOrder = value; }
		}
	}
}
