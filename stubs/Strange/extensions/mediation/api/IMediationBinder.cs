// Replacement for StrangeIoC: binds view types to their mediators.
namespace strange.extensions.mediation.api
{
	public interface IMediationBinder
	{
		IMediationBinding Bind<T>();
	}
}
