// Replacement for StrangeIoC: the event a listener receives.
namespace strange.extensions.dispatcher.eventdispatcher.api
{
	public interface IEvent
	{
		object type { get; }
	}
}
