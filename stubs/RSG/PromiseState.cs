// Replacement for RSG.PromiseState (RSG promises): the state a promise is in.
namespace RSG
{
	public enum PromiseState
	{
		Pending,
		Rejected,
		Resolved
	}
}
