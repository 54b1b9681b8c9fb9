// Replacement for UniRx.ObservableExtensions (UniRx): Subscribe with actions.
using System;
using System.Runtime.ExceptionServices;

namespace UniRx
{
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(onNext, ex => ExceptionDispatchInfo.Capture(ex).Throw(), () => { });
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
		}
	}
}
