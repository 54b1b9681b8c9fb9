// Replacement for StrangeIoC: what all signals share: their listeners, their value types, and the hook that runs bound commands.
using System;
using System.Collections.Generic;
using System.Linq;

namespace strange.extensions.signal.impl
{
	public abstract class BaseSignal
	{
		private readonly List<Delegate> _listeners = new List<Delegate>();

		protected BaseSignal(params Type[] types)
		{
			this.types = types;
		}

		internal Type[] types { get; }

		internal event Action<BaseSignal, object[]> BaseListener;

		protected void Add(Delegate listener)
		{
			if (!_listeners.Contains(listener))
			{
				_listeners.Add(listener);
			}
		}

		protected void Remove(Delegate listener)
		{
			_listeners.Remove(listener);
		}

		protected T[] Listeners<T>()
		{
			return _listeners.Cast<T>().ToArray();
		}

		protected void DispatchToCommands(params object[] values)
		{
			BaseListener?.Invoke(this, values);
		}
	}
}
