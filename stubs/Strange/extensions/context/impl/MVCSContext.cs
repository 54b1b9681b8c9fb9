// Replacement for StrangeIoC: a context with an injection binder (falling back on the one all contexts share), a signal
// command binder, a mediation binder and an event dispatcher; views that join before it starts are mediated once it has.
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.context.impl
{
	public class MVCSContext : Context
	{
		private static CrossContextInjectionBinder _crossContextBinder;
		private readonly List<View> _waitingViews = new List<View>();
		private bool _started;

		public MVCSContext(MonoBehaviour view) : base(view)
		{
		}

		public MVCSContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public ICrossContextInjectionBinder injectionBinder { get; set; }

		public ICommandBinder commandBinder { get; set; }

		public IMediationBinder mediationBinder { get; set; }

		public IEventDispatcher eventDispatcher { get; set; }

		public override void Launch()
		{
			eventDispatcher.Dispatch(ContextEvent.START);
		}

		public override void OnRemove()
		{
			base.OnRemove();
			(commandBinder as SignalCommandBinder)?.OnRemove();
		}

		public override void AddView(object view)
		{
			if (_started)
			{
				((MediationBinder)mediationBinder).Add((View)view);
			}
			else
			{
				_waitingViews.Add((View)view);
			}
		}

		public override void RemoveView(object view)
		{
			_waitingViews.Remove((View)view);
			(mediationBinder as MediationBinder)?.Remove((View)view);
		}

		internal bool Mediates(System.Type viewType)
		{
			return mediationBinder is MediationBinder binder && binder.Binds(viewType);
		}

		protected override void addCoreComponents()
		{
			if (firstContext == this)
			{
				_crossContextBinder = new CrossContextInjectionBinder(null);
			}
			var binder = new CrossContextInjectionBinder(_crossContextBinder);
			injectionBinder = binder;
			binder.Bind<IInjectionBinder>().ToValue(binder);
			binder.Bind<ICrossContextInjectionBinder>().ToValue(binder);
			binder.Bind<IEventDispatcher>().To<EventDispatcher>().ToSingleton().ToName(ContextKeys.CONTEXT_DISPATCHER);
			binder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
			binder.Bind<IMediationBinder>().To<MediationBinder>().ToSingleton();
		}

		protected override void instantiateCoreComponents()
		{
			eventDispatcher = injectionBinder.GetInstance<IEventDispatcher>(ContextKeys.CONTEXT_DISPATCHER);
			commandBinder = injectionBinder.GetInstance<ICommandBinder>();
			mediationBinder = injectionBinder.GetInstance<IMediationBinder>();
		}

		protected override void mapBindings()
		{
		}

		protected override void postBindings()
		{
			_started = true;
			foreach (View view in _waitingViews.ToArray())
			{
				try
				{
					AddView(view);
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
				}
			}
			_waitingViews.Clear();
		}
	}
}
