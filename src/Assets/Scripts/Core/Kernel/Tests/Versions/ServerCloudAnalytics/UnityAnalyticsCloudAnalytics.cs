/*
 * Sends analytics events as Unity Analytics custom events; initialization, server address and
 * super-property calls do nothing here.
 */
using UnityEngine.Analytics;


namespace PirateKings.CloudAnalytics
{
    public class UnityAnalyticsCloudAnalytics : ICloudAnalytics
    {
        public bool IsFeatureOn { get; set; }

        public void Initialize(string baseServerAddress)
        {
        }

        public void ChangeAnalyticsServerAddress(string newAddress)
        {
        }

        public void SendEvent(AbstractCloudAnalyticsEvent eventToLog)
        {
            // Exceptions from the Unity call are logged as errors and not rethrown, and the call's
            // result is logged either way.
            try
            {
                AnalyticsResult result = Analytics.CustomEvent(eventToLog.Name, eventToLog.Properties);
                Debugger.Log("[CloudAnalytics]::SendEvent -> Result: " + result, Debugger.LogLevelType.Log);
            }
            catch (System.Exception e)
            {
                Debugger.Log("[CloudAnalytics]::SendEvent -> Exception thrown: " + e, Debugger.LogLevelType.Error);
            }
        }

        public void AddUpdateSuperProperty(string propertyKey, string propertyValue)
        {
        }
    }
}
