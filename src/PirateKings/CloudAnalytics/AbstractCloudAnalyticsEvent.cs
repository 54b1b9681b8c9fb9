using System.Collections.Generic;

namespace PirateKings.CloudAnalytics
{
    public abstract class AbstractCloudAnalyticsEvent
    {
        protected AbstractCloudAnalyticsEvent(string name)
        {
            Name = name;
            Properties = new Dictionary<string, object>();
        }

        public string Name { get; private set; }

        public IDictionary<string, object> Properties { get; private set; }

        protected void AddProperty(string key, object value)
        {
            Properties[key] = value;
        }
    }
}
