// Replacement for StrangeIoC: the event a context dispatches when it launches.
namespace strange.extensions.context.api
{
	public enum ContextEvent
	{
		START
	}
}
