// Replacement for StrangeIoC: signals with none to four values; Dispatch calls each listener, then the commands bound to the signal.
using System;

namespace strange.extensions.signal.impl
{
	public class Signal : BaseSignal
	{
		public void AddListener(Action callback) => Add(callback);

		public void RemoveListener(Action callback) => Remove(callback);

		public void Dispatch()
		{
			foreach (Action listener in Listeners<Action>())
			{
				listener();
			}
			DispatchToCommands();
		}
	}

	public class Signal<T> : BaseSignal
	{
		public Signal() : base(typeof(T))
		{
		}

		public void AddListener(Action<T> callback) => Add(callback);

		public void RemoveListener(Action<T> callback) => Remove(callback);

		public void Dispatch(T type1)
		{
			foreach (Action<T> listener in Listeners<Action<T>>())
			{
				listener(type1);
			}
			DispatchToCommands(type1);
		}
	}

	public class Signal<T, U> : BaseSignal
	{
		public Signal() : base(typeof(T), typeof(U))
		{
		}

		public void AddListener(Action<T, U> callback) => Add(callback);

		public void RemoveListener(Action<T, U> callback) => Remove(callback);

		public void Dispatch(T type1, U type2)
		{
			foreach (Action<T, U> listener in Listeners<Action<T, U>>())
			{
				listener(type1, type2);
			}
			DispatchToCommands(type1, type2);
		}
	}

	public class Signal<T, U, V> : BaseSignal
	{
		public Signal() : base(typeof(T), typeof(U), typeof(V))
		{
		}

		public void AddListener(Action<T, U, V> callback) => Add(callback);

		public void RemoveListener(Action<T, U, V> callback) => Remove(callback);

		public void Dispatch(T type1, U type2, V type3)
		{
			foreach (Action<T, U, V> listener in Listeners<Action<T, U, V>>())
			{
				listener(type1, type2, type3);
			}
			DispatchToCommands(type1, type2, type3);
		}
	}

	public class Signal<T, U, V, W> : BaseSignal
	{
		public Signal() : base(typeof(T), typeof(U), typeof(V), typeof(W))
		{
		}

		public void AddListener(Action<T, U, V, W> callback) => Add(callback);

		public void RemoveListener(Action<T, U, V, W> callback) => Remove(callback);

		public void Dispatch(T type1, U type2, V type3, W type4)
		{
			foreach (Action<T, U, V, W> listener in Listeners<Action<T, U, V, W>>())
			{
				listener(type1, type2, type3, type4);
			}
			DispatchToCommands(type1, type2, type3, type4);
		}
	}
}
