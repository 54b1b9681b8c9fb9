/*
 * Analytics event named Game_loaded, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class GameLoadedEvent : AbstractCloudAnalyticsEvent
    {
        public GameLoadedEvent()
            : base("Game_loaded")
        {
        }
    }
}
