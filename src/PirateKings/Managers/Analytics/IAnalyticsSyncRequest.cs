using System.Collections.Generic;

namespace PirateKings.Managers.Analytics
{
    public interface IAnalyticsSyncRequest
    {
        IDictionary<string, object> Parameters { get; }

        AnalyticsManager.PlayerDataAction Action { get; }

        IAnalyticsSyncRequest Add(string key, object parameter);
    }
}
