// Replacement for StrangeIoC: the names of a context's own bindings.
namespace strange.extensions.context.api
{
	public enum ContextKeys
	{
		CONTEXT_DISPATCHER
	}
}
