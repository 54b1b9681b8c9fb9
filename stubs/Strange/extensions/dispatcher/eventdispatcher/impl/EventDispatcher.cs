// Replacement for StrangeIoC: the context's event dispatcher.
using System;
using System.Collections.Generic;
using strange.extensions.dispatcher.eventdispatcher.api;

namespace strange.extensions.dispatcher.eventdispatcher.impl
{
	public class EventDispatcher : IEventDispatcher
	{
		private readonly Dictionary<object, List<Delegate>> _listeners = new Dictionary<object, List<Delegate>>();

		public void AddListener(object evt, EventCallback callback)
		{
			Add(evt, callback);
		}

		public void AddListener(object evt, EmptyCallback callback)
		{
			Add(evt, callback);
		}

		public void Dispatch(object eventType)
		{
			if (!_listeners.TryGetValue(eventType, out List<Delegate> listeners))
			{
				return;
			}
			var payload = new DispatchedEvent(eventType);
			foreach (Delegate listener in listeners.ToArray())
			{
				if (listener is EventCallback callback)
				{
					callback(payload);
				}
				else
				{
					((EmptyCallback)listener)();
				}
			}
		}

		private void Add(object evt, Delegate callback)
		{
			if (!_listeners.TryGetValue(evt, out List<Delegate> listeners))
			{
				_listeners[evt] = listeners = new List<Delegate>();
			}
			listeners.Add(callback);
		}

		private class DispatchedEvent : IEvent
		{
			public DispatchedEvent(object type)
			{
				this.type = type;
			}

			public object type { get; }
		}
	}
}
