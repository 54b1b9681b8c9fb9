/*
 * Analytics event named Login_to_Facebook, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class LoginToFacebookEvent : AbstractCloudAnalyticsEvent
    {
        public LoginToFacebookEvent()
            : base("Login_to_Facebook")
        {
        }
    }
}
