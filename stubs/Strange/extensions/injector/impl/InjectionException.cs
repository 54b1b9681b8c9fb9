// Replacement for StrangeIoC: thrown when a binding is missing or can't be built.
using System;

namespace strange.extensions.injector.impl
{
	public class InjectionException : Exception
	{
		public InjectionException(string message) : base(message)
		{
		}
	}
}
