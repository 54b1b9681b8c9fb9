// Replacement for StrangeIoC: builds objects and fills their [Inject] members.
using System;
using System.Collections.Generic;

namespace strange.extensions.injector.api
{
	public interface IInjector
	{
		object Instantiate(Type type, IDictionary<Type, object> values = null);

		object Inject(object target, IDictionary<Type, object> values = null);
	}
}
