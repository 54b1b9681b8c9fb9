// Stand-in for the Facebook SDK: what every result reads from its answer (the error, the cancel flag, the raw JSON).
using System.Collections.Generic;

namespace Facebook.Unity
{
	public abstract class ResultBase : IResult
	{
		protected ResultBase(ResultContainer container)
		{
			RawResult = container.RawResult;
			ResultDictionary = container.ResultDictionary ?? new Dictionary<string, object>();
			if (ResultDictionary.TryGetValue("error", out object error))
				Error = error is IDictionary<string, object> details && details.TryGetValue("message", out object message) ? message as string : error as string;
			Cancelled = ResultDictionary.TryGetValue("cancelled", out object cancelled) && cancelled is bool flag && flag;
		}

		public string Error { get; }

		public IDictionary<string, object> ResultDictionary { get; }

		public string RawResult { get; }

		public bool Cancelled { get; }

		protected string Value(string key)
		{
			return ResultDictionary.TryGetValue(key, out object value) ? value?.ToString() : null;
		}
	}
}
