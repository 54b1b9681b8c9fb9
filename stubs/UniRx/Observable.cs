// Replacement for UniRx.Observable (UniRx): the factories and operators this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UniRx
{
	public static class Observable
	{
		public static IObservable<T> Empty<T>()
		{
			return new AnonymousObservable<T>(observer =>
			{
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		// Completes with the last value of each source (default where one gave none) once all have completed.
		public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources)
		{
			return new AnonymousObservable<T[]>(observer =>
			{
				var list = sources.ToList();
				var values = new T[list.Count];
				var remaining = list.Count;
				var isStopped = false;
				var subscriptions = new List<IDisposable>();
				Action completeIfDone = () =>
				{
					if (remaining == 0 && !isStopped)
					{
						isStopped = true;
						observer.OnNext(values);
						observer.OnCompleted();
					}
				};
				for (var i = 0; i < list.Count; i++)
				{
					var index = i;
					subscriptions.Add(list[i].Subscribe(value => values[index] = value, ex =>
					{
						if (!isStopped)
						{
							isStopped = true;
							observer.OnError(ex);
						}
					}, () =>
					{
						remaining--;
						completeIfDone();
					}));
				}
				completeIfDone();
				return Disposable.Create(() => subscriptions.ForEach(subscription => subscription.Dispose()));
			});
		}

		// Gives a value once dueTime has passed without a newer one, on the synchronization context of the subscriber.
		public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return new AnonymousObservable<T>(observer =>
			{
				var context = SynchronizationContext.Current;
				var gate = new object();
				var id = 0;
				var hasPending = false;
				var pending = default(T);
				Action<int> emit = expectedId =>
				{
					T value;
					lock (gate)
					{
						if (!hasPending || expectedId != id)
						{
							return;
						}
						hasPending = false;
						value = pending;
					}
					observer.OnNext(value);
				};
				var subscription = source.Subscribe(value =>
				{
					int currentId;
					lock (gate)
					{
						pending = value;
						hasPending = true;
						currentId = ++id;
					}
					Task.Delay(dueTime).ContinueWith(_ =>
					{
						if (context != null)
						{
							context.Post(state => emit(currentId), null);
						}
						else
						{
							emit(currentId);
						}
					});
				}, ex =>
				{
					lock (gate)
					{
						hasPending = false;
					}
					observer.OnError(ex);
				}, () =>
				{
					emit(id);
					observer.OnCompleted();
				});
				return Disposable.Create(() =>
				{
					lock (gate)
					{
						hasPending = false;
					}
					subscription.Dispose();
				});
			});
		}

		public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
		{
			return new AnonymousObservable<T>(observer => source.Subscribe(observer.OnNext, observer.OnError, () =>
			{
				onCompleted();
				observer.OnCompleted();
			}));
		}
	}
}
