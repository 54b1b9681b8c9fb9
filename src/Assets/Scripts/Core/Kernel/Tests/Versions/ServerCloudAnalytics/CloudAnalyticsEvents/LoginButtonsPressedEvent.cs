/*
 * Analytics event Login_Buttons_Pressed recording the login type as the enum's name string, either
 * Fb or Play.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class LoginButtonsPressedEvent : AbstractCloudAnalyticsEvent
    {
        public LoginButtonsPressedEvent(LoginEnumType loginEnumType)
            : base("Login_Buttons_Pressed")
        {
            AddProperty("LoginType", loginEnumType.ToString());
        }

        public enum LoginEnumType
        {
            Fb,
            Play
        }
    }
}
