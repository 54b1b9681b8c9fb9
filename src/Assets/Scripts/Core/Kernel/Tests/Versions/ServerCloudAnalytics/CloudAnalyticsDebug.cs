/*
 * Debug analytics sender that forces a Crashlytics crash when an event's name matches the stored
 * crash-trigger name, ignoring case; any other event goes on to the base SendEvent.
 */
using System;
using Fabric.Crashlytics;

namespace PirateKings.CloudAnalytics
{
    public class CloudAnalyticsDebug : CloudAnalytics
    {
        public override void SendEvent(AbstractCloudAnalyticsEvent eventToLog)
        {
            if (eventToLog.Name.Equals(SaveManager.CloudAnalyticsEventNameToCrash, StringComparison.InvariantCultureIgnoreCase))
            {
                // The trigger name is cleared before crashing, so it fires only once.
                SaveManager.CloudAnalyticsEventNameToCrash = string.Empty;
                Crashlytics.Crash();
            }
            else
            {
                base.SendEvent(eventToLog);
            }
        }
    }
}
