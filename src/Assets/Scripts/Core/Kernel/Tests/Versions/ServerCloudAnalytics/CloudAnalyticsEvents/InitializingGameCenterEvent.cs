/*
 * Analytics event named Initializing_Game_Center, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class InitializingGameCenterEvent : AbstractCloudAnalyticsEvent
    {
        public InitializingGameCenterEvent()
            : base("Initializing_Game_Center")
        {
        }
    }
}
