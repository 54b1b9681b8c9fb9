// Replacement for RSG.IPromise<T> (RSG promises): a promise of a value.
using System;

namespace RSG
{
	public interface IPromise<PromisedT>
	{
		IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved);

		IPromise Then(Func<PromisedT, IPromise> onResolved);

		IPromise<PromisedT> Then(Action<PromisedT> onResolved);

		IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform);

		IPromise<PromisedT> Catch(Action<Exception> onRejected);

		void Done(Action<PromisedT> onResolved);

		void Done();

		void Done(Action<PromisedT> onResolved, Action<Exception> onRejected);
	}
}
