// Replacement for RSG.Promise (RSG promises): settles once, runs its handlers in order, chains and combines promises.
using System;
using System.Collections.Generic;

namespace RSG
{
	public class Promise : IPromise
	{
		private readonly List<Action> _handlers = new List<Action>();
		private Exception _rejection;

		public static event EventHandler<ExceptionEventArgs> UnhandledException;

		public PromiseState CurState { get; private set; }

		public static IPromise Resolved()
		{
			var promise = new Promise();
			promise.Resolve();
			return promise;
		}

		public static IPromise Rejected(Exception ex)
		{
			var promise = new Promise();
			promise.Reject(ex);
			return promise;
		}

		public static IPromise All(params IPromise[] promises)
		{
			var result = new Promise();
			var remaining = promises.Length;
			if (remaining == 0)
			{
				result.Resolve();
			}
			foreach (var promise in promises)
			{
				promise
					.Then(() =>
					{
						if (--remaining == 0 && result.CurState == PromiseState.Pending)
						{
							result.Resolve();
						}
					})
					.Catch(ex =>
					{
						if (result.CurState == PromiseState.Pending)
						{
							result.Reject(ex);
						}
					});
			}
			return result;
		}

		public void Resolve()
		{
			Settle(PromiseState.Resolved, null);
		}

		public void Reject(Exception ex)
		{
			Settle(PromiseState.Rejected, ex);
		}

		public IPromise Then(Action onResolved)
		{
			var result = new Promise();
			Listen(() => Guard(result.Reject, () =>
			{
				onResolved();
				result.Resolve();
			}), result.Reject);
			return result;
		}

		public IPromise Then(Func<IPromise> onResolved)
		{
			var result = new Promise();
			Listen(() => Guard(result.Reject, () => onResolved().Then(result.Resolve).Catch(result.Reject)), result.Reject);
			return result;
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved)
		{
			var result = new Promise<ConvertedT>();
			Listen(() => Guard(result.Reject, () => onResolved().Then(result.Resolve).Catch(result.Reject)), result.Reject);
			return result;
		}

		// The handler runs, then the rejection goes on down the chain.
		public IPromise Catch(Action<Exception> onRejected)
		{
			var result = new Promise();
			Listen(result.Resolve, ex => Guard(result.Reject, () =>
			{
				onRejected(ex);
				result.Reject(ex);
			}));
			return result;
		}

		public void Done(Action onResolved)
		{
			Then(onResolved).Done();
		}

		public void Done()
		{
			Catch(ex => PropagateUnhandledException(this, ex));
		}

		public void Done(Action onResolved, Action<Exception> onRejected)
		{
			Listen(() => Guard(ex => PropagateUnhandledException(this, ex), onResolved),
				ex => Guard(handlerEx => PropagateUnhandledException(this, handlerEx), () => onRejected(ex)));
		}

		internal static void PropagateUnhandledException(object sender, Exception ex)
		{
			if (UnhandledException != null)
			{
				UnhandledException(sender, new ExceptionEventArgs(ex));
			}
		}

		internal static void Guard(Action<Exception> reject, Action handler)
		{
			try
			{
				handler();
			}
			catch (Exception ex)
			{
				reject(ex);
			}
		}

		private void Settle(PromiseState state, Exception rejection)
		{
			if (CurState != PromiseState.Pending)
			{
				throw new InvalidOperationException("Attempt to settle a promise that is already " + CurState);
			}
			CurState = state;
			_rejection = rejection;
			var handlers = _handlers.ToArray();
			_handlers.Clear();
			foreach (var handler in handlers)
			{
				handler();
			}
		}

		private void Listen(Action onResolved, Action<Exception> onRejected)
		{
			Action handler = () =>
			{
				if (CurState == PromiseState.Resolved)
				{
					onResolved();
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
