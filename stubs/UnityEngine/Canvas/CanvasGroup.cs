// Stand-in for UnityEngine.CanvasGroup: alpha and interactability of a UI subtree; a Selectable under a group that is
// not interactable takes no click.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField]
		private float _alpha = 1f;
		[SerializeField]
		private bool _interactable = true;

		public float alpha
		{
			get { return _alpha; }
			set { _alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return _interactable; }
			set { _interactable = value; }
		}

		internal static bool AllowInteraction(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
					if (group.enabled && !group.interactable)
						return false;
			return true;
		}
	}
}
