// Replacement for RSG.PromiseTimer (RSG promises): promises that resolve once the time fed to Update has passed.
using System.Collections.Generic;

namespace RSG
{
	public class PromiseTimer
	{
		private readonly List<KeyValuePair<float, Promise>> _waits = new List<KeyValuePair<float, Promise>>();
		private float _time;

		public IPromise WaitFor(float seconds)
		{
			var promise = new Promise();
			_waits.Add(new KeyValuePair<float, Promise>(_time + seconds, promise));
			return promise;
		}

		public void Update(float deltaTime)
		{
			_time += deltaTime;
			var due = _waits.FindAll(wait => wait.Key <= _time);
			_waits.RemoveAll(wait => wait.Key <= _time);
			foreach (var wait in due)
			{
				wait.Value.Resolve();
			}
		}
	}
}
