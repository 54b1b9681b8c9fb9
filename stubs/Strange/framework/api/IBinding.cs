// Replacement for StrangeIoC: a binding's key and name.
namespace strange.framework.api
{
	public interface IBinding
	{
		object key { get; }

		object name { get; }
	}
}
