/*
 * Sends events to SQSTracking together with the shared super properties; Init passes a string
 * setting to SQSTracking.Init, and the other callbacks do nothing.
 */
using System;
using System.Collections.Generic;
using PirateKings.Managers.Analytics;

public class SQSAnalyticsSender : AbstarctAnalyticsSender
{
  public override void OnDataSyncRequested(IAnalyticsSyncRequest request)
  {
  }

  public override void OnPlayerTransaction(DateTime time, float price)
  {
  }

  public override void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters)
  {
  }

  public override void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters)
  {
  }

  public override void Init(object initializeParameters)
  {
    // The direct cast throws InvalidCastException for a non-string argument; null passes through
    // as null.
    string initParameter = (string) initializeParameters;
    SQSTracking.Init(initParameter);
  }

  public override void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
  {
    SQSTracking.SendEvent(eventId, parameters, AnalyticsManager.SuperProperties);
  }
}
