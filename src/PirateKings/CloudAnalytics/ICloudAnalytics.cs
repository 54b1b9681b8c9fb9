namespace PirateKings.CloudAnalytics
{
    public interface ICloudAnalytics
    {
        void Initialize(string baseServerAddress);

        void SendEvent(AbstractCloudAnalyticsEvent eventToLog);
    }
}
