// Replacement for UniRx.Subject<T> (UniRx): passes each value to its observers in order; once stopped, tells late subscribers.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class Subject<T> : IObserver<T>, IObservable<T>
	{
		private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();
		private bool _isStopped;
		private Exception _error;

		public void OnNext(T value)
		{
			if (_isStopped)
			{
				return;
			}
			foreach (var observer in _observers.ToArray())
			{
				observer.OnNext(value);
			}
		}

		public void OnError(Exception error)
		{
			Stop(error);
		}

		public void OnCompleted()
		{
			Stop(null);
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (_isStopped)
			{
				Notify(observer);
				return Disposable.Empty;
			}
			_observers.Add(observer);
			return Disposable.Create(() => _observers.Remove(observer));
		}

		private void Stop(Exception error)
		{
			if (_isStopped)
			{
				return;
			}
			_isStopped = true;
			_error = error;
			var observers = _observers.ToArray();
			_observers.Clear();
			foreach (var observer in observers)
			{
				Notify(observer);
			}
		}

		private void Notify(IObserver<T> observer)
		{
			if (_error != null)
			{
				observer.OnError(_error);
			}
			else
			{
				observer.OnCompleted();
			}
		}
	}
}
