namespace PirateKings.CloudAnalytics
{
    public interface ICloudAnalytics
    {
        bool IsFeatureOn { get; set; }

        void Initialize(string baseServerAddress);

        void SendEvent(AbstractCloudAnalyticsEvent eventToLog);

        void AddUpdateSuperProperty(string propertyKey, string propertyValue);
    }
}
