/*
 * Analytics event named Initialize_Tracking_Manager, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class InitializeTrackingManagerEvent : AbstractCloudAnalyticsEvent
    {
        public InitializeTrackingManagerEvent()
            : base("Initialize_Tracking_Manager")
        {
        }
    }
}
