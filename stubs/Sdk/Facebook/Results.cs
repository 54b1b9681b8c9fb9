// Stand-in for the Facebook SDK: the results of a Graph call, a share, a payment and an app request.
using System.Collections.Generic;

namespace Facebook.Unity
{
	internal class GraphResult : ResultBase, IGraphResult
	{
		internal GraphResult(ResultContainer container) : base(container)
		{
		}
	}

	internal class ShareResult : ResultBase, IShareResult
	{
		internal ShareResult(ResultContainer container) : base(container)
		{
		}

		public string PostId => Value("id");
	}

	internal class PayResult : ResultBase, IPayResult
	{
		internal PayResult(ResultContainer container) : base(container)
		{
		}
	}

	internal class AppRequestResult : ResultBase, IAppRequestResult
	{
		internal AppRequestResult(ResultContainer container) : base(container)
		{
		}

		public string RequestID => Value("request");

		public IEnumerable<string> To => Value("to")?.Split(',') ?? new string[0];
	}
}
