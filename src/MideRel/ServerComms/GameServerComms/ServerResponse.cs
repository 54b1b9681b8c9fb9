namespace MideRel.ServerComms.GameServerComms
{
    public class ServerResponse
    {
        public ServerResponse(int requestId, ResponseStatusType status, string rawResponse, string errorMessage, int errorCode)
        {
            RequestId = requestId;
            Status = status;
            RawResponse = rawResponse;
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
        }

        public int RequestId { get; private set; }

        public ResponseStatusType Status { get; private set; }

        public string RawResponse { get; private set; }

        public string ErrorMessage { get; private set; }

        public int ErrorCode { get; private set; }
    }
}
