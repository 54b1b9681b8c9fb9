// Stand-in for the Smackware promises library: a promise without a value that calls its success handlers once it is
// resolved (at once for a handler added later).
using System;
using System.Collections.Generic;

namespace Smackware.Promises
{
	public class Promise
	{
		private readonly List<Action> _onSuccess = new List<Action>();
		private bool _resolved;

		public Promise WhenSuccess(Action callback)
		{
			if (_resolved)
				callback();
			else
				_onSuccess.Add(callback);
			return this;
		}

		public void Resolve()
		{
			if (_resolved)
				return;
			_resolved = true;
			foreach (Action callback in _onSuccess.ToArray())
				callback();
			_onSuccess.Clear();
		}
	}
}
