// Replacement for StrangeIoC: binds signals to the commands they run.
namespace strange.extensions.command.api
{
	public interface ICommandBinder
	{
		ICommandBinding Bind<T>();
	}
}
