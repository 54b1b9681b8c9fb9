// Replacement for StrangeIoC: an injection binder that falls back on the binder shared by all contexts.
namespace strange.extensions.injector.api
{
	public interface ICrossContextInjectionBinder : IInjectionBinder
	{
	}
}
