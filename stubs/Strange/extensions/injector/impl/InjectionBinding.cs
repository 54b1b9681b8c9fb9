// Replacement for StrangeIoC: a type bound to a concrete type or a value, maybe a singleton, named or cross-context.
using System;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
	public class InjectionBinding : IInjectionBinding
	{
		private CrossContextInjectionBinder _owner;
		private Type _concrete;
		private object _value;
		private bool _hasValue;
		private bool _singleton;

		internal InjectionBinding(CrossContextInjectionBinder owner, Type type)
		{
			_owner = owner;
			key = type;
			_concrete = type;
		}

		public object key { get; }

		public object name { get; private set; }

		public IInjectionBinding To<T>()
		{
			_concrete = typeof(T);
			return this;
		}

		public IInjectionBinding ToValue(object value)
		{
			_value = value;
			_hasValue = true;
			return this;
		}

		public IInjectionBinding ToSingleton()
		{
			_singleton = true;
			return this;
		}

		public IInjectionBinding ToName(object name)
		{
			this.name = name;
			return this;
		}

		public IInjectionBinding CrossContext()
		{
			if (_owner.CrossContextBinder != null)
			{
				_owner.Move(this, _owner.CrossContextBinder);
				_owner = _owner.CrossContextBinder;
			}
			return this;
		}

		internal object GetInstance(Injector injector)
		{
			if (_hasValue)
			{
				return injector.Inject(_value);
			}
			object instance = injector.Construct(_concrete, null);
			if (_singleton)
			{
				ToValue(instance);
			}
			return injector.Inject(instance);
		}
	}
}
