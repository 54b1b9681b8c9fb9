// Replacement for StrangeIoC: a context's injection binder; what it lacks it takes from the binder that all contexts share.
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
	public class CrossContextInjectionBinder : ICrossContextInjectionBinder
	{
		private readonly List<InjectionBinding> _bindings = new List<InjectionBinding>();
		private readonly Injector _injector;

		public CrossContextInjectionBinder(CrossContextInjectionBinder crossContextBinder)
		{
			CrossContextBinder = crossContextBinder;
			_injector = new Injector(this);
		}

		public CrossContextInjectionBinder CrossContextBinder { get; }

		public IInjector injector => _injector;

		public IInjectionBinding Bind<T>()
		{
			var binding = new InjectionBinding(this, typeof(T));
			_bindings.Add(binding);
			return binding;
		}

		public void Unbind<T>()
		{
			_bindings.RemoveAll(binding => (Type)binding.key == typeof(T) && binding.name == null);
			CrossContextBinder?.Unbind<T>();
		}

		public IInjectionBinding GetBinding(Type type, object name = null)
		{
			return _bindings.FindLast(binding => (Type)binding.key == type && Equals(binding.name, name)) ?? CrossContextBinder?.GetBinding(type, name);
		}

		public T GetInstance<T>()
		{
			return (T)GetInstance(typeof(T));
		}

		public T GetInstance<T>(object name)
		{
			return (T)GetInstance(typeof(T), name);
		}

		public object GetInstance(Type type, object name = null)
		{
			var binding = (InjectionBinding)GetBinding(type, name);
			if (binding == null)
			{
				throw new InjectionException("No binding for " + type.FullName + (name == null ? "" : " named " + name));
			}
			return binding.GetInstance(_injector);
		}

		internal void Move(InjectionBinding binding, CrossContextInjectionBinder to)
		{
			_bindings.Remove(binding);
			to._bindings.Add(binding);
		}
	}
}
