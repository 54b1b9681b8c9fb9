/*
 * Analytics event named Start_FB_Init, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class StartFbInitEvent : AbstractCloudAnalyticsEvent
    {
        public StartFbInitEvent()
            : base("Start_FB_Init")
        {
        }
    }
}
