// Replacement for StrangeIoC: builds objects through their [Construct] (else shortest) constructor, fills their [Inject]
// properties and fields, then calls their [PostConstruct] methods. Each object is injected once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
	public class Injector : IInjector
	{
		private const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly ConditionalWeakTable<object, object> _injected = new ConditionalWeakTable<object, object>();
		private readonly IInjectionBinder _binder;

		public Injector(IInjectionBinder binder)
		{
			_binder = binder;
		}

		public object Instantiate(Type type, IDictionary<Type, object> values = null)
		{
			return Inject(Construct(type, values), values);
		}

		public object Inject(object target, IDictionary<Type, object> values = null)
		{
			if (target == null || _injected.TryGetValue(target, out _))
			{
				return target;
			}
			_injected.Add(target, null);
			var types = new List<Type>();
			for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				types.Insert(0, type);
			}
			foreach (Type type in types)
			{
				foreach (PropertyInfo property in type.GetProperties(MEMBERS))
				{
					var inject = property.GetCustomAttribute<InjectAttribute>();
					if (inject != null)
					{
						property.SetValue(target, Resolve(property.PropertyType, inject.name, values), BindingFlags.DoNotWrapExceptions, null, null, null);
					}
				}
				foreach (FieldInfo field in type.GetFields(MEMBERS))
				{
					var inject = field.GetCustomAttribute<InjectAttribute>();
					if (inject != null)
					{
						field.SetValue(target, Resolve(field.FieldType, inject.name, values));
					}
				}
			}
			var called = new HashSet<MethodInfo>();
			foreach (MethodInfo method in types.SelectMany(type => type.GetMethods(MEMBERS)))
			{
				if (method.IsDefined(typeof(PostConstructAttribute), true) && called.Add(method.GetBaseDefinition()))
				{
					method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
				}
			}
			return target;
		}

		internal object Construct(Type type, IDictionary<Type, object> values)
		{
			if (type.IsAbstract || type.IsInterface)
			{
				throw new InjectionException("Can't build " + type.FullName + ": bind it To a concrete type or a value");
			}
			ConstructorInfo[] constructors = type.GetConstructors();
			ConstructorInfo constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(ConstructAttribute)))
				?? constructors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
			if (constructor == null)
			{
				return Activator.CreateInstance(type);
			}
			object[] arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, null, values)).ToArray();
			return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
		}

		private object Resolve(Type type, object name, IDictionary<Type, object> values)
		{
			if (name == null && values != null && values.TryGetValue(type, out object value))
			{
				return value;
			}
			return _binder.GetInstance(type, name);
		}
	}
}
