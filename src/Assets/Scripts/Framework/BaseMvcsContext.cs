/*
 * Extends the StrangeIoC MVCS context with hooks for derived contexts, a list of services to start
 * at launch, and a list of bound types to dispose when the context is removed. The framework
 * drives addCoreComponents, instantiateCoreComponents and mapBindings. Each override runs the base
 * step and then the matching virtual hook; the last two then dispatch a ContextEvents value on the
 * context dispatcher. Callers register services with AddToInitializeOnStartList and must call
 * InitializeOnStart themselves. OnRemove resolves each recorded disposable type from the injection
 * binder, disposes it, and then clears both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PirateKings.Assets.Scripts.Framework.Services;
using strange.extensions.command.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.framework.api;
using UnityEngine;

namespace PirateKings.Framework
{
	public abstract class BaseMvcsContext : MVCSContext, IStrangeBaseContext
	{
		/// <summary>
		/// Types whose bound instances are disposed in OnRemove; AddToDisposablesList keeps this
		/// list free of duplicates.
		/// </summary>
		private readonly IList<Type> _disposableTypes = new List<Type>();
		/// <summary>
		/// Services run by InitializeOnStart in the order they were added; duplicates are not
		/// filtered, so a service added twice is initialized twice.
		/// </summary>
		private readonly IList<IInitializedOnStartService> _initializeOnStartServices = new List<IInitializedOnStartService>();

        public enum ContextEvents
		{
            CoreComponentsInstatiated,
            BindingsMapped,
			Finish,
            Launched
		}

        protected BaseMvcsContext(MonoBehaviour view) : base(view)
        {
        }

        protected BaseMvcsContext(MonoBehaviour view, bool autoMapping) : base(view, autoMapping)
        {
        }

        public ICommandBinder CommandBinder => commandBinder;
        
        /// <summary>
        /// Looked up in the injection binder under the context dispatcher key on each access rather
        /// than cached.
        /// </summary>
        public IEventDispatcher EventDispatcher => injectionBinder.GetInstance<IEventDispatcher>(ContextKeys.CONTEXT_DISPATCHER); 

		public IMediationBinder MediationBinder => mediationBinder;

		public ICrossContextInjectionBinder InjectionBinder => injectionBinder;
		
		public T GetInstance<T>()
		{
			return injectionBinder.GetInstance<T>();
		}
		
		public T GetInstance<T>(object name)
		{
			return injectionBinder.GetInstance<T>(name);
		}
		
		/// <summary>
		/// Calls each registered service in turn; nothing here prevents it from running more than
		/// once.
		/// </summary>
		public void InitializeOnStart()
		{
			foreach (IInitializedOnStartService startupService in _initializeOnStartServices)
			{
				startupService.InitializeOnStart();
			}
		}
		
		/// <summary>
		/// Records a type whose bound instance will be disposed on removal; adding the same T again
		/// has no effect.
		/// </summary>
		public void AddToDisposablesList<T>()
		{
			Type type = typeof(T);

			if (!_disposableTypes.Contains(type))
			{
				_disposableTypes.Add(type);
			}
		}
		
		public void AddToInitializeOnStartList(IInitializedOnStartService service)
		{
			_initializeOnStartServices.Add(service);
		}

		/// <summary>
		/// Runs the base removal first, then resolves each recorded type. An instance that does not
		/// implement IDisposable is skipped by the 'as' cast. An InjectionException for one type is
		/// logged as a warning, and the loop continues with the rest.
		/// </summary>
		public override void OnRemove()
		{
			base.OnRemove();

			foreach (Type type in _disposableTypes)
			{
				try
				{
					IDisposable instance = injectionBinder.GetInstance(type) as IDisposable;

					instance?.Dispose();
				}
				catch (InjectionException ex)
				{
					Debugger.Log(ex.ToString(), Debugger.LogLevelType.Warn);
				}
			}
			
			// Clearing both lists means a later OnRemove or InitializeOnStart finds nothing left
			// to process.
			_initializeOnStartServices.Clear();
			_disposableTypes.Clear();
		}

		protected override void addCoreComponents()
		{
			base.addCoreComponents();
			
			AddCoreComponents();
		}

        /// <summary>
        /// The event is dispatched after the hook, so listeners see components created by the
        /// derived context.
        /// </summary>
        protected override void instantiateCoreComponents()
        {
            base.instantiateCoreComponents();

            InstantiateCoreComponents();

            EventDispatcher.Dispatch(ContextEvents.CoreComponentsInstatiated);
        }

        /// <summary>
        /// BindingsMapped fires only after the derived MapBindings has added its bindings.
        /// </summary>
        protected override void mapBindings()
		{
			base.mapBindings();

			MapBindings();

			EventDispatcher.Dispatch(ContextEvents.BindingsMapped);
		}

        /// <summary>
        /// Empty hooks for derived contexts; each runs right after its matching base framework
        /// step.
        /// </summary>
        protected virtual void AddCoreComponents()
        {
        }

        protected virtual void InstantiateCoreComponents()
        {
        }

        protected virtual void MapBindings()
        {
        }
	}

	public static class BinderExtentions
	{
		public static void RegisterCrossContextSingleton<T>(this ICrossContextInjectionBinder injectionBinder)
		{
			injectionBinder.Bind<T>().ToSingleton().CrossContext();
		}

        public static void RegisterCrossContextSingleton<I, T>(this ICrossContextInjectionBinder injectionBinder)
		{
			injectionBinder.Bind<I>().To<T>().ToSingleton().CrossContext();
		}

        public static void RegisterCrossContextSingleton<T>(this ICrossContextInjectionBinder injectionBinder, T instance)
		{
			injectionBinder.Bind<T>().ToValue(instance).ToSingleton().CrossContext();
		}

        public static void RegisterCrossContextSingleton<I, T>(this ICrossContextInjectionBinder injectionBinder, T instance)
		{
			injectionBinder.Bind<I>().To<T>().ToValue(instance).CrossContext();
		}
	}
}
