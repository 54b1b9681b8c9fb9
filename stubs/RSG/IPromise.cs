// Replacement for RSG.IPromise (RSG promises): a promise without a value.
using System;

namespace RSG
{
	public interface IPromise
	{
		IPromise Then(Action onResolved);

		IPromise Then(Func<IPromise> onResolved);

		IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved);

		IPromise Catch(Action<Exception> onRejected);

		void Done(Action onResolved);

		void Done();

		void Done(Action onResolved, Action<Exception> onRejected);
	}
}
