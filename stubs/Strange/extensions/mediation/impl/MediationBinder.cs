// Replacement for StrangeIoC: injects each view that joins the context, gives it its mediator (injected, with the view
// bound by its types) and tells the mediator when the view is enabled, disabled or destroyed.
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace strange.extensions.mediation.impl
{
	public class MediationBinder : IMediationBinder
	{
		private readonly Dictionary<Type, MediationBinding> _bindings = new Dictionary<Type, MediationBinding>();
		private readonly Dictionary<View, Mediator> _mediators = new Dictionary<View, Mediator>(ReferenceEqualityComparer.Instance);

		[Inject]
		public IInjectionBinder injectionBinder { get; set; }

		public IMediationBinding Bind<T>()
		{
			var binding = new MediationBinding();
			_bindings[typeof(T)] = binding;
			return binding;
		}

		internal bool Binds(Type viewType)
		{
			return _bindings.ContainsKey(viewType);
		}

		internal void Add(View view)
		{
			view.binder = this;
			injectionBinder.injector.Inject(view);
			if (!_bindings.TryGetValue(view.GetType(), out MediationBinding binding) || binding.mediator == null)
			{
				return;
			}
			var mediator = (Mediator)view.gameObject.AddComponent(binding.mediator);
			_mediators[view] = mediator;
			var values = new Dictionary<Type, object>();
			for (Type type = view.GetType(); type != typeof(View); type = type.BaseType)
			{
				values[type] = view;
			}
			injectionBinder.injector.Inject(mediator, values);
			mediator.OnRegister();
			if (view.enabledNow)
			{
				mediator.OnEnabled();
			}
		}

		internal void Enable(View view, bool enabled)
		{
			if (_mediators.TryGetValue(view, out Mediator mediator))
			{
				if (enabled)
				{
					mediator.OnEnabled();
				}
				else
				{
					mediator.OnDisabled();
				}
			}
		}

		internal void Remove(View view)
		{
			if (_mediators.Remove(view, out Mediator mediator))
			{
				mediator.OnRemove();
			}
		}
	}
}
