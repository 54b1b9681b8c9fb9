/*
 * Analytics event named Waiting_GC_initialization, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class StartWaitingForGameCenterInitializationEvent : AbstractCloudAnalyticsEvent
    {
        public StartWaitingForGameCenterInitializationEvent()
            : base("Waiting_GC_initialization")
        {
        }
    }
}
