// Replacement for UniRx.Disposable (UniRx): disposables that run an action once, or nothing.
using System;

namespace UniRx
{
	internal static class Disposable
	{
		public static readonly IDisposable Empty = Create(() => { });

		public static IDisposable Create(Action dispose)
		{
			return new ActionDisposable(dispose);
		}

		private sealed class ActionDisposable : IDisposable
		{
			private Action _dispose;

			public ActionDisposable(Action dispose)
			{
				_dispose = dispose;
			}

			public void Dispose()
			{
				var dispose = _dispose;
				_dispose = null;
				if (dispose != null)
				{
					dispose();
				}
			}
		}
	}
}
