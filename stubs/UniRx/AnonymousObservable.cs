// Replacement for UniRx's anonymous observable (UniRx): an observable whose subscription runs a function.
using System;

namespace UniRx
{
	internal sealed class AnonymousObservable<T> : IObservable<T>
	{
		private readonly Func<IObserver<T>, IDisposable> _subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
		{
			_subscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return _subscribe(observer);
		}
	}
}
