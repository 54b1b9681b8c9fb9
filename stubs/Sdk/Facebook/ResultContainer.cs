// Stand-in for the Facebook SDK: the raw JSON answer of a call, parsed.
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public class ResultContainer
	{
		public ResultContainer(string result)
		{
			RawResult = result;
			ResultDictionary = Json.Deserialize(result) as IDictionary<string, object>;
		}

		public string RawResult { get; }

		public IDictionary<string, object> ResultDictionary { get; }
	}
}
