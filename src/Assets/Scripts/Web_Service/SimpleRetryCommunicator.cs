using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Web_Service
{
	/// <summary>
	/// A default communicator that will do retries. A good default uses this communicator
	/// as base by default and can override function like AttemptProcessResponse
	/// </summary>
	public class SimpleRetryCommunicator : ServerCommunicator
	{
		public SimpleRetryCommunicator(int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout)
			: base(maxTimeoutRetries, serverBaseAddress, retryMinDelay, requestTimeout)
		{
		}

		protected override bool AttemptProcessResponse(BaseServerResponse result)
		{
			// Always process the response.
			return true;
		}

		protected override IEnumerator RequestRetry<T>(int retryCount, bool takeDefaultRetryCount = true, int actualRetryCount = 1, bool doRetryDelayBefore = false)
		{
			if (doRetryDelayBefore)
			{
				while (Time.time < _nextRetryMinTime)
				{
					yield return null;
				}
			}

			int maxRetriesCount = takeDefaultRetryCount ? MaxTimeoutRetries : actualRetryCount;

			if (retryCount >= maxRetriesCount)
			{
				Debugger.Log("Simple retry: Complete retry failure.", Debugger.LogLevelType.Error);
				var webCommand = (WebCommand<T>)_currentCommand;
				if (webCommand != null)
				{
					ConnectionFailure(webCommand.Callbacks);
				}
				yield break;
			}

			if (!doRetryDelayBefore)
			{
				while (Time.time < _nextRetryMinTime)
				{
					yield return null;
				}
			}

			CoroutineService.StartCoroutine(WebServiceCall<T>(retryCount));
		}
	}
}
