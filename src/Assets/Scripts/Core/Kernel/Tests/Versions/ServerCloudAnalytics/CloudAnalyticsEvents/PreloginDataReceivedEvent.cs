/*
 * Analytics event Prelogin_data_received with an IsReceived flag telling whether the prelogin data
 * arrived.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class PreloginDataReceivedEvent : AbstractCloudAnalyticsEvent
    {
        public PreloginDataReceivedEvent(bool isReceived)
            : base("Prelogin_data_received")
        {
            AddProperty("IsReceived", isReceived);
        }
    }
}
