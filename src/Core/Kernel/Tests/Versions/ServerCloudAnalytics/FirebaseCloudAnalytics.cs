/*
 * Sends analytics events to Firebase Analytics, turning each non-null property into a string
 * parameter; initialization, address and super-property calls do nothing.
 */
using Firebase.Analytics;
using System.Collections.Generic;

namespace PirateKings.CloudAnalytics
{
    public class FirebaseCloudAnalytics : ICloudAnalytics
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
            // Capacity matches the property count, but null values are skipped, so three
            // properties with one null give two parameters.
            var parameters = new List<Parameter>(eventToLog.Properties.Count);

            foreach (var item in eventToLog.Properties)
            {
                if (item.Value != null)
                {
                    parameters.Add(new Parameter(item.Key, item.Value.ToString()));
                }
            }

            FirebaseAnalytics.LogEvent(eventToLog.Name, parameters.ToArray());
        }

        public void AddUpdateSuperProperty(string propertyKey, string propertyValue)
        {
        }
    }
}
