// Replacement for StrangeIoC: a view's mediator, added to the view's GameObject and injected by the view's context.
using UnityEngine;

namespace strange.extensions.mediation.impl
{
	public class Mediator : MonoBehaviour
	{
		public virtual void OnRegister()
		{
		}

		public virtual void OnRemove()
		{
		}

		public virtual void OnEnabled()
		{
		}

		public virtual void OnDisabled()
		{
		}
	}
}
