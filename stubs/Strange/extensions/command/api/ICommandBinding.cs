// Replacement for StrangeIoC: the commands a signal runs, together or in sequence, every time or once.
namespace strange.extensions.command.api
{
	public interface ICommandBinding
	{
		ICommandBinding To<T>();

		ICommandBinding InSequence();

		ICommandBinding Once();
	}
}
