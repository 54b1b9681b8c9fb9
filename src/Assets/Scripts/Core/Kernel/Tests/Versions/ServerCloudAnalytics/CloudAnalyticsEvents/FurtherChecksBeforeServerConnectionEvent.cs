/*
 * Analytics event named Further_checks_before_server_connection, with no properties of its own.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class FurtherChecksBeforeServerConnectionEvent : AbstractCloudAnalyticsEvent
    {
        public FurtherChecksBeforeServerConnectionEvent()
            : base("Further_checks_before_server_connection")
        {
        }
    }
}
