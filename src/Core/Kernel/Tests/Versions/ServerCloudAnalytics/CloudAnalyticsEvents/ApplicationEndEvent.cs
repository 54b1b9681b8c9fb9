/*
 * Analytics event named Application_End, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class ApplicationEndEvent : AbstractCloudAnalyticsEvent
    {
        public ApplicationEndEvent()
            : base("Application_End")
        {
        }
    }
}
