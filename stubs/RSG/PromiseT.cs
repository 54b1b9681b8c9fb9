// Replacement for RSG.Promise<T> (RSG promises): a promise of a value; settles once, runs its handlers in order, chains.
using System;
using System.Collections.Generic;

namespace RSG
{
	public class Promise<PromisedT> : IPromise<PromisedT>
	{
		private readonly List<Action> _handlers = new List<Action>();
		private PromisedT _value;
		private Exception _rejection;

		public PromiseState CurState { get; private set; }

		public static IPromise<PromisedT> Resolved(PromisedT value)
		{
			var promise = new Promise<PromisedT>();
			promise.Resolve(value);
			return promise;
		}

		public static IPromise<PromisedT> Rejected(Exception ex)
		{
			var promise = new Promise<PromisedT>();
			promise.Reject(ex);
			return promise;
		}

		public void Resolve(PromisedT value)
		{
			Settle(PromiseState.Resolved, value, null);
		}

		public void Reject(Exception ex)
		{
			Settle(PromiseState.Rejected, default(PromisedT), ex);
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved)
		{
			var result = new Promise<ConvertedT>();
			Listen(value => Promise.Guard(result.Reject, () => onResolved(value).Then(result.Resolve).Catch(result.Reject)), result.Reject);
			return result;
		}

		public IPromise Then(Func<PromisedT, IPromise> onResolved)
		{
			var result = new Promise();
			Listen(value => Promise.Guard(result.Reject, () => onResolved(value).Then(result.Resolve).Catch(result.Reject)), result.Reject);
			return result;
		}

		public IPromise<PromisedT> Then(Action<PromisedT> onResolved)
		{
			var result = new Promise<PromisedT>();
			Listen(value => Promise.Guard(result.Reject, () =>
			{
				onResolved(value);
				result.Resolve(value);
			}), result.Reject);
			return result;
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform)
		{
			var result = new Promise<ConvertedT>();
			Listen(value => Promise.Guard(result.Reject, () => result.Resolve(transform(value))), result.Reject);
			return result;
		}

		// The handler runs, then the rejection goes on down the chain.
		public IPromise<PromisedT> Catch(Action<Exception> onRejected)
		{
			var result = new Promise<PromisedT>();
			Listen(result.Resolve, ex => Promise.Guard(result.Reject, () =>
			{
				onRejected(ex);
				result.Reject(ex);
			}));
			return result;
		}

		public void Done(Action<PromisedT> onResolved)
		{
			Then(onResolved).Done();
		}

		public void Done()
		{
			Catch(ex => Promise.PropagateUnhandledException(this, ex));
		}

		public void Done(Action<PromisedT> onResolved, Action<Exception> onRejected)
		{
			Listen(value => Promise.Guard(ex => Promise.PropagateUnhandledException(this, ex), () => onResolved(value)),
				ex => Promise.Guard(handlerEx => Promise.PropagateUnhandledException(this, handlerEx), () => onRejected(ex)));
		}

		private void Settle(PromiseState state, PromisedT value, Exception rejection)
		{
			if (CurState != PromiseState.Pending)
			{
				throw new InvalidOperationException("Attempt to settle a promise that is already " + CurState);
			}
			CurState = state;
			_value = value;
			_rejection = rejection;
			var handlers = _handlers.ToArray();
			_handlers.Clear();
			foreach (var handler in handlers)
			{
				handler();
			}
		}

		private void Listen(Action<PromisedT> onResolved, Action<Exception> onRejected)
		{
			Action handler = () =>
			{
				if (CurState == PromiseState.Resolved)
				{
					onResolved(_value);
				}
				else
				{
					onRejected(_rejection);
				}
			};
			if (CurState == PromiseState.Pending)
			{
				_handlers.Add(handler);
			}
			else
			{
				handler();
			}
		}
	}
}
