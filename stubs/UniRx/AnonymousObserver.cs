// Replacement for UniRx's anonymous observer (UniRx): an observer made of three actions.
using System;

namespace UniRx
{
	internal sealed class AnonymousObserver<T> : IObserver<T>
	{
		private readonly Action<T> _onNext;
		private readonly Action<Exception> _onError;
		private readonly Action _onCompleted;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			_onNext = onNext;
			_onError = onError;
			_onCompleted = onCompleted;
		}

		public void OnNext(T value)
		{
			_onNext(value);
		}

		public void OnError(Exception error)
		{
			_onError(error);
		}

		public void OnCompleted()
		{
			_onCompleted();
		}
	}
}
