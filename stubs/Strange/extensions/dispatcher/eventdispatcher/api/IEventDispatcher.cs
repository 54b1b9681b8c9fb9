// Replacement for StrangeIoC: dispatches events, by any key, to their listeners.
namespace strange.extensions.dispatcher.eventdispatcher.api
{
	public delegate void EventCallback(IEvent payload);

	public delegate void EmptyCallback();

	public interface IEventDispatcher
	{
		void AddListener(object evt, EventCallback callback);

		void AddListener(object evt, EmptyCallback callback);

		void Dispatch(object eventType);
	}
}
