/*
 * Analytics event named Waiting_push_registration, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class StartWaitingForPushNotificationRegistrationEvent : AbstractCloudAnalyticsEvent
    {
        public StartWaitingForPushNotificationRegistrationEvent()
            : base("Waiting_push_registration")
        {
        }
    }
}
