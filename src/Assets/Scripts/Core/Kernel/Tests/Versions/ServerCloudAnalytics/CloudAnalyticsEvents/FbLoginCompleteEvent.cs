/*
 * Analytics event for a finished Facebook login; it always records FbLoginSucceed and adds Error
 * only when the error text is non-empty.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class FbLoginCompleteEvent : AbstractCloudAnalyticsEvent
    {
        public FbLoginCompleteEvent(bool fbLoginSucceed, string error)
            : base("FB_login_complete")
        {
            AddProperty("FbLoginSucceed", fbLoginSucceed);
            if (!string.IsNullOrEmpty(error))
            {
                AddProperty("Error", error);
            }
        }
    }
}
