/*
 * Analytics event named Application_Start, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class ApplicationStartEvent : AbstractCloudAnalyticsEvent
    {
        public ApplicationStartEvent()
            : base("Application_Start")
        {
        }
    }
}
