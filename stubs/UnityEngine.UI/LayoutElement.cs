// Stand-in for UnityEngine.UI.LayoutElement: the sizes a layout group would give its element.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[SerializeField]
		private float _minWidth = -1f;

		public float minWidth
		{
			get { return _minWidth; }
			set { _minWidth = value; }
		}
	}
}
