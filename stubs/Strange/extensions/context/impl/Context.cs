// Replacement for StrangeIoC: a context's start order: addCoreComponents when built; Start runs instantiateCoreComponents,
// mapBindings and postBindings, then Launch when it was built with autoStartup (the default).
using System.Collections.Generic;
using System.Linq;
using strange.extensions.context.api;

namespace strange.extensions.context.impl
{
	public abstract class Context : IContext
	{
		internal static readonly List<Context> contexts = new List<Context>();
		private readonly bool _autoStartup;

		protected Context(object view, bool autoStartup)
		{
			_autoStartup = autoStartup;
			contexts.Add(this);
			firstContext = firstContext ?? this;
			addCoreComponents();
		}

		protected Context(object view) : this(view, true)
		{
		}

		public static Context firstContext { get; private set; }

		public IContext Start()
		{
			instantiateCoreComponents();
			mapBindings();
			postBindings();
			if (_autoStartup)
			{
				Launch();
			}
			return this;
		}

		public abstract void Launch();

		public virtual void OnRemove()
		{
			contexts.Remove(this);
			if (firstContext == this)
			{
				firstContext = contexts.FirstOrDefault();
			}
		}

		public abstract void AddView(object view);

		public abstract void RemoveView(object view);

		protected abstract void addCoreComponents();

		protected abstract void instantiateCoreComponents();

		protected abstract void mapBindings();

		protected abstract void postBindings();
	}
}
