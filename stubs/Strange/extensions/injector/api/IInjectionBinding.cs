// Replacement for StrangeIoC: what a type is bound to.
using strange.framework.api;

namespace strange.extensions.injector.api
{
	public interface IInjectionBinding : IBinding
	{
		IInjectionBinding To<T>();

		IInjectionBinding ToValue(object value);

		IInjectionBinding ToSingleton();

		IInjectionBinding ToName(object name);

		IInjectionBinding CrossContext();
	}
}
