// Replacement for StrangeIoC: binds types and hands out their instances.
using System;

namespace strange.extensions.injector.api
{
	public interface IInjectionBinder
	{
		IInjector injector { get; }

		IInjectionBinding Bind<T>();

		void Unbind<T>();

		IInjectionBinding GetBinding(Type type, object name = null);

		T GetInstance<T>();

		T GetInstance<T>(object name);

		object GetInstance(Type type, object name = null);
	}
}
