using PirateKings.Web_Service;

namespace PirateKings.Assets.Scripts.Web_Service.ConcreteCommunicators
{
    /// <summary>
    /// A version of the Simple Retry Communicator which can mock web request, providing data without
    /// making the call to the actual server.
    /// </summary>
    public class MockCommunicator : global::Assets.Scripts.Web_Service.SimpleRetryCommunicator
    {
        public MockCommunicator(int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout)
            : base(maxTimeoutRetries, serverBaseAddress, retryMinDelay, requestTimeout)
        {
        }

        /// <summary>
        /// If a JSON file exists with the correct data we can mock the response via 
        /// file instead of making the server request.
        /// </summary>
        /// <returns>The communicator.</returns>
        /// <param name="url">URL.</param>
        /// <param name="command">Command.</param>
        protected override ICommunicationBus CreateCommunicator<T>(string url, WebCommand<T> command)
        {
            var canMockResponse = MockReponseHelper.CanMockResponse(url);

            if (canMockResponse)
            {
                return new MockWSCommunicator(url);                
            }

            return new WSCommunicator(url, command.PostData, 10f);
        }
    }
}
