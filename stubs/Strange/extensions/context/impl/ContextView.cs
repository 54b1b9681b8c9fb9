// Replacement for StrangeIoC: the MonoBehaviour that holds a context; the context is removed when it is destroyed.
using strange.extensions.context.api;
using UnityEngine;

namespace strange.extensions.context.impl
{
	public class ContextView : MonoBehaviour
	{
		public IContext context { get; set; }

		protected virtual void OnDestroy()
		{
			context?.OnRemove();
		}
	}
}
