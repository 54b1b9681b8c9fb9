// Replacement for StrangeIoC: a view joins its context when it wakes: the context of the nearest ContextView up its
// parents; a view under none joins, at Start, the latest context that mediates its type, else the first context.
using System.Linq;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
	public class View : MonoBehaviour
	{
		private IContext _context;
		internal MediationBinder binder;
		internal bool enabledNow;

		protected virtual void Awake()
		{
			Register(false);
		}

		protected virtual void Start()
		{
			Register(true);
		}

		protected virtual void OnEnable()
		{
			enabledNow = true;
			binder?.Enable(this, true);
		}

		protected virtual void OnDisable()
		{
			enabledNow = false;
			binder?.Enable(this, false);
		}

		protected virtual void OnDestroy()
		{
			_context?.RemoveView(this);
			_context = null;
		}

		private void Register(bool lastTry)
		{
			if (_context != null)
			{
				return;
			}
			ContextView holder = GetComponentInParent<ContextView>();
			IContext context = holder != null ? holder.context : null;
			if (context == null && lastTry)
			{
				context = Context.contexts.OfType<MVCSContext>().LastOrDefault(c => c.Mediates(GetType())) ?? Context.firstContext;
			}
			if (context != null)
			{
				_context = context;
				context.AddView(this);
			}
		}
	}
}
