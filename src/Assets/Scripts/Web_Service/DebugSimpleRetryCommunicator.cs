/*
 * Subclasses the retry communicator so public flags can force login errors. For the "v5.0/login"
 * call, the real response text is deserialized, given one error code and re-serialized; other
 * calls pass through unchanged. IsLoginConnectionFailure marks results as connection failures
 * before the base processing. The flags are read each time a response is handled, so changing them
 * affects the next call.
 */
using Assets.Scripts.Web_Service;
using PirateKings.Web_Service;

namespace Scripts.Web_Service
{
	/// <summary>
	/// A version of the SimpleRetryCommunicator that has different a path through WebServiceCall()
	/// to allow for overriding the response text.
	/// </summary>
	public class DebugSimpleRetryCommunicator : SimpleRetryCommunicator
	{
		public DebugSimpleRetryCommunicator(int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout)
			: base(maxTimeoutRetries, serverBaseAddress, retryMinDelay, requestTimeout)
		{
		}

		public bool IsLoginConnectionFailure { get; set; }

		public bool IsOldGameClientError { get; set; }

		public bool IsOldGameServerError { get; set; }

		public bool IsFbTokenInvalidError { get; set; }

		public bool IsGeneralConnectionError { get; set; }

		public bool IsAttemptToFBConnectOnNewUserError { get; set; }

		protected override string GetResponseText(ICommunicationBus communicator)
		{
			switch (CurrentFunctionName)
			{
				case "v5.0/login":
					return GetCustomLoginResponse(communicator);

				default:
					return base.GetResponseText(communicator);
			}
		}

		private string GetCustomLoginResponse(ICommunicationBus communicator)
		{
			var response = JsonUtil.Deserialize<LoginResponse>(communicator.Text);

			// Text that does not deserialize becomes an empty response.
			if (response == null)
				return string.Empty;

			// Flags are checked in this order and only the first true one sets the error code;
			// with none set, the response goes back unchanged apart from the round-trip.
			if (IsAttemptToFBConnectOnNewUserError)
			{
				response.ErrorCode = ErrorCodeType.AttemptToFBConnectOnNewUser;
			}
			else if (IsOldGameClientError)
			{
				response.ErrorCode = ErrorCodeType.OldGameClient;
			}
			else if (IsOldGameServerError)
			{
				response.ErrorCode = ErrorCodeType.OldGameServer;
			}
			else if (IsFbTokenInvalidError)
			{
				response.ErrorCode = ErrorCodeType.FBTokenInvalid;
			}
			else if (IsGeneralConnectionError)
			{
				// A general connection error is reported as InvalidRequest.
				response.ErrorCode = ErrorCodeType.InvalidRequest;
			}

			return JsonUtil.Serialize(response);
		}

		protected override bool AttemptProcessResponse(BaseServerResponse result)
		{
			// This check does not look at the function name, so it marks every response passing
			// through this communicator.
			if (IsLoginConnectionFailure)
			{
				result.IsConnectionFailure = true;
			}

			return base.AttemptProcessResponse(result);
		}
	}
}
