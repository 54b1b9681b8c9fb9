/*
 * Base class for analytics senders: subclasses must handle sync requests, transactions,
 * player-data changes and events. Overriding Init is optional, and by default it does nothing.
 */
using System;
using System.Collections.Generic;
using PirateKings.Managers.Analytics;

public abstract class AbstarctAnalyticsSender : IAnalyticsSender
{
    public abstract void OnDataSyncRequested(IAnalyticsSyncRequest request);

    public abstract void OnPlayerTransaction(DateTime time, float price);

    public abstract void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action,
                                            Dictionary<string, object> parameters);

    public abstract void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters);

    public abstract void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters);

    /// <summary>
    /// Because the constructor is protected, only subclasses can create instances.
    /// </summary>
    protected AbstarctAnalyticsSender()
    {
    }

    public virtual void Init(object initializeParameters)
    {
    }
}
