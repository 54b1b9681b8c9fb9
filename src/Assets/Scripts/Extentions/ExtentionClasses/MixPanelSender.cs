/*
 * Forwards analytics to the Mixpanel client: transactions as transactions, player data changes and
 * sync requests as engage calls with the action mapped to an engage option, and events together
 * with the shared super properties.
 */
using System;
using System.Collections.Generic;
using PirateKings.Managers.Analytics;

public class MixPanelSender : AbstarctAnalyticsSender
{
  public override void OnPlayerTransaction(DateTime time, float price)
  {
    Mixpanel.SendTransaction(time, price);
  }

  public override void OnDataSyncRequested(IAnalyticsSyncRequest request)
  {
    Mixpanel.EngageOptions engageOption = ConvertToEngageOption(request.Action);
    Mixpanel.SendEngage(engageOption, request.Parameters);
  }

  private Mixpanel.EngageOptions ConvertToEngageOption(AnalyticsManager.PlayerDataAction analyticsAction)
  {
    // Set is the starting value, so Set and any action without a case below map to set; for
    // example, Union maps to union and Append maps to append.
    Mixpanel.EngageOptions engageOption = Mixpanel.EngageOptions.@set;
    switch (analyticsAction)
    {
      case AnalyticsManager.PlayerDataAction.Set_Once:
        engageOption = Mixpanel.EngageOptions.set_once;
        break;
      case AnalyticsManager.PlayerDataAction.Add:
        engageOption = Mixpanel.EngageOptions.@add;
        break;
      case AnalyticsManager.PlayerDataAction.Append:
        engageOption = Mixpanel.EngageOptions.append;
        break;
      case AnalyticsManager.PlayerDataAction.Union:
        engageOption = Mixpanel.EngageOptions.union;
        break;
    }
    return engageOption;
  }

  /// <summary>
  /// Uses the same mapping as sync requests, but the parameters come straight from the caller
  /// instead of a request object.
  /// </summary>
  public override void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters)
  {
    Mixpanel.EngageOptions engageOption = ConvertToEngageOption(action);
    Mixpanel.SendEngage(engageOption, parameters);
  }

  public override void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters)
  {
  }

  public override void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
  {
    Mixpanel.SendEvent(eventId, parameters, AnalyticsManager.SuperProperties);
  }
}
