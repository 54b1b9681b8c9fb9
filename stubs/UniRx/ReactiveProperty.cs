// Replacement for UniRx.ReactiveProperty<T> (UniRx): a value that gives subscribers its current value, then each change.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class ReactiveProperty<T> : IObservable<T>
	{
		private readonly Subject<T> _changes = new Subject<T>();
		private T _value;

		public ReactiveProperty(T initialValue)
		{
			_value = initialValue;
		}

		public T Value
		{
			get { return _value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(_value, value))
				{
					return;
				}
				_value = value;
				_changes.OnNext(value);
			}
		}

		// Built with a value, so it always has one.
		public bool HasValue
		{
			get { return true; }
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			observer.OnNext(_value);
			return _changes.Subscribe(observer);
		}
	}
}
