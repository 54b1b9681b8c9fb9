/*
 * Analytics event named Sending_login_request, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class SendingLoginRequestEvent : AbstractCloudAnalyticsEvent
    {
        public SendingLoginRequestEvent()
            : base("Sending_login_request")
        {
        }
    }
}
