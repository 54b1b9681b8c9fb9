// Replacement for StrangeIoC: a view type and its mediator type.
using System;
using strange.extensions.mediation.api;

namespace strange.extensions.mediation.impl
{
	public class MediationBinding : IMediationBinding
	{
		internal Type mediator;

		public IMediationBinding To<T>()
		{
			mediator = typeof(T);
			return this;
		}
	}
}
