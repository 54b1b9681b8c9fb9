// Replacement for StrangeIoC: the mediator a view gets.
namespace strange.extensions.mediation.api
{
	public interface IMediationBinding
	{
		IMediationBinding To<T>();
	}
}
