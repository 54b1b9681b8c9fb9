using System.Collections.Generic;

namespace PirateKings.CloudAnalytics
{
    public class CloudAnalytics : ICloudAnalytics
    {
        private const string EVENT_END_POINT = "event";

        private readonly IDictionary<string, object> _superProperties = new Dictionary<string, object>();

        private CloudAnalyticsCommunicator _communicator;

        public bool IsFeatureOn { get; set; }

        public void Initialize(string baseServerAddress)
        {
            _communicator = new CloudAnalyticsCommunicator(baseServerAddress);
        }

        public virtual void SendEvent(AbstractCloudAnalyticsEvent eventToLog)
        {
            if (!IsFeatureOn)
            {
                return;
            }

            var request = new CloudAnalyticsRequest(_superProperties) { Data = eventToLog };
            _communicator.SendRequest(EVENT_END_POINT, request);
        }

        public void AddUpdateSuperProperty(string propertyKey, string propertyValue)
        {
            _superProperties[propertyKey] = propertyValue;
        }
    }
}
