// Replacement for StrangeIoC: a context: it starts, launches, takes in the views under it and is removed with its view.
namespace strange.extensions.context.api
{
	public interface IContext
	{
		IContext Start();

		void Launch();

		void OnRemove();

		void AddView(object view);

		void RemoveView(object view);
	}
}
