/*
 * Analytics event named Loading_main_scene, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class LoadingMainSceneEvent : AbstractCloudAnalyticsEvent
    {
        public LoadingMainSceneEvent()
            : base("Loading_main_scene")
        {
        }
    }
}
