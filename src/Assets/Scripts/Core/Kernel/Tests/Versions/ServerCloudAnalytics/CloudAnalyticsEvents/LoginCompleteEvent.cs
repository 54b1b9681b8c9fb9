/*
 * Analytics event Login_complete carrying the success flag and the given key as LoginDidSucceed
 * and SecretKey properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class LoginCompleteEvent : AbstractCloudAnalyticsEvent
    {
        public LoginCompleteEvent(bool loginDidSucceed, string secretKey)
            : base("Login_complete")
        {
            AddProperty("LoginDidSucceed", loginDidSucceed);
            AddProperty("SecretKey", secretKey);
        }
    }
}
