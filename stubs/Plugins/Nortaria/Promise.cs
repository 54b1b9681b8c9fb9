// Stand-in for the Nortaria promises library: a promise without a value, settled once by Resolve or Fail, that calls its
// success or fail handlers and then its any-result handlers (at once for a handler added later).
using System;
using System.Collections.Generic;

namespace Nortaria.Promises
{
	public class Promise
	{
		private readonly List<Action> _onSuccess = new List<Action>();
		private readonly List<Action> _onFail = new List<Action>();
		private readonly List<Action> _onAnyResult = new List<Action>();
		private bool? _succeeded;

		public Promise WhenSuccess(Action callback)
		{
			return When(_onSuccess, callback, _succeeded == true);
		}

		public Promise WhenFail(Action callback)
		{
			return When(_onFail, callback, _succeeded == false);
		}

		public Promise WhenAnyResult(Action callback)
		{
			return When(_onAnyResult, callback, _succeeded.HasValue);
		}

		private Promise When(List<Action> handlers, Action callback, bool callNow)
		{
			if (callNow)
				callback();
			else if (!_succeeded.HasValue)
				handlers.Add(callback);
			return this;
		}

		public void Resolve()
		{
			Settle(true, _onSuccess);
		}

		public void Fail()
		{
			Settle(false, _onFail);
		}

		private void Settle(bool succeeded, List<Action> handlers)
		{
			if (_succeeded.HasValue)
				return;
			_succeeded = succeeded;
			foreach (Action callback in handlers)
				callback();
			foreach (Action callback in _onAnyResult)
				callback();
			_onSuccess.Clear();
			_onFail.Clear();
			_onAnyResult.Clear();
		}
	}
}
