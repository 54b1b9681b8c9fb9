// Stand-in for UnityEngine.UI.Selectable: a UI control that can be made non-interactable, itself or by a CanvasGroup.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField]
		private bool _interactable = true;
		[SerializeField]
		private Graphic _targetGraphic;

		public bool interactable
		{
			get { return _interactable; }
			set { _interactable = value; }
		}

		public Graphic targetGraphic
		{
			get { return _targetGraphic; }
			set { _targetGraphic = value; }
		}

		public Image image
		{
			get { return _targetGraphic as Image; }
			set { _targetGraphic = value; }
		}

		public virtual bool IsInteractable()
		{
			return _interactable && CanvasGroup.AllowInteraction(gameObject);
		}
	}
}
