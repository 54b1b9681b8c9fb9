/*
 * Builds analytics sync requests, each an action paired with a dictionary of parameters that an
 * analytics sender reads as a whole. The factory offers three overloads per action, and all of
 * them funnel into one internal method that creates the request and copies parameters through
 * AddRange and therefore Add, so the Union wrapping rule also applies to factory-built requests.
 * Overloads without arguments, or given a missing key or a null value, produce a request whose
 * Parameters dictionary is empty.
 */
using System.Collections.Generic;
using PirateKings.Framework.Services;
 
namespace PirateKings.Managers.Analytics
{
  public class AnalyticsSyncRequest : IAnalyticsSyncRequest
  {
    /// <summary>
    /// Parameters starts as an empty dictionary and only this constructor assigns it, so callers
    /// can add right away and senders never see null.
    /// </summary>
    public AnalyticsSyncRequest(AnalyticsManager.PlayerDataAction action)
    {
      this.Action = action;
      this.Parameters = new Dictionary<string, object>();
    }

    public IAnalyticsSyncRequest Add(string key, object parameter)
    {
      // Union values are wrapped in a one-element object array; for example, Add("tags", "vip") on
      // a Union request stores object[] { "vip" }, and a value that is already an array is nested
      // inside a new one.
      if (this.Action == AnalyticsManager.PlayerDataAction.Union)
      {
        parameter = new[] { parameter };
      }

      // Dictionary.Add throws ArgumentException when the key already exists, so each key can be
      // added once per request; returning this allows chained calls.
      this.Parameters.Add(key, parameter);
      return this;
    }

    public IAnalyticsSyncRequest AddRange(IDictionary<string, object> parameters)
    {
      // Each entry goes through Add, so a key already present from earlier calls throws, and Union
      // wrapping is applied per value.
      foreach (var parameter in parameters)
      {
        this.Add(parameter.Key, parameter.Value);
      }
      return this;
    }

    public IDictionary<string, object> Parameters { get; private set; }

    public AnalyticsManager.PlayerDataAction Action { get; private set; }
  }

  public static class AnalyticsSyncRequestFactory
  {
    public static IAnalyticsSyncRequest CreateSet()
    {
      // The lone null argument binds to the dictionary overload, the only single-parameter one,
      // which yields an empty Set request; the other no-argument factories work the same way.
      return AnalyticsSyncRequestFactory.CreateSet(null);
    }

    public static IAnalyticsSyncRequest CreateSet(string key, object parameter)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Set, key, parameter);
    }

    public static IAnalyticsSyncRequest CreateSet(IDictionary<string, object> parameters)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Set, parameters);
    }

    public static IAnalyticsSyncRequest CreateSetOnce()
    {
      return AnalyticsSyncRequestFactory.CreateSetOnce(null);
    }

    public static IAnalyticsSyncRequest CreateSetOnce(string key, object parameter)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Set_Once, key, parameter);
    }

    public static IAnalyticsSyncRequest CreateSetOnce(IDictionary<string, object> parameters)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Set_Once, parameters);
    }

    public static IAnalyticsSyncRequest CreateUnion()
    {
      return AnalyticsSyncRequestFactory.CreateUnion(null);
    }

    public static IAnalyticsSyncRequest CreateUnion(string key, object parameter)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Union, key, parameter);
    }

    public static IAnalyticsSyncRequest CreateUnion(IDictionary<string, object> parameters)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Union, parameters);
    }

    public static IAnalyticsSyncRequest CreateAdd()
    {
      return AnalyticsSyncRequestFactory.CreateAdd(null);
    }

    public static IAnalyticsSyncRequest CreateAdd(string key, object parameter)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Add, key, parameter);
    }

    public static IAnalyticsSyncRequest CreateAdd(IDictionary<string, object> parameters)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Add, parameters);
    }

    public static IAnalyticsSyncRequest CreateAppend()
    {
      return AnalyticsSyncRequestFactory.CreateAppend(null);
    }

    public static IAnalyticsSyncRequest CreateAppend(string key, object parameter)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Append, key, parameter);
    }

    public static IAnalyticsSyncRequest CreateAppend(IDictionary<string, object> parameters)
    {
      return AnalyticsSyncRequestFactory.CreateRequestInternal(AnalyticsManager.PlayerDataAction.Append, parameters);
    }

    private static IAnalyticsSyncRequest CreateRequestInternal(
      AnalyticsManager.PlayerDataAction action,
      string key,
      object parameter)
    {
      // A single pair is added only when the key is non-empty and the value is non-null; otherwise
      // the request is created with no parameters instead of failing.
      if (!string.IsNullOrEmpty(key) && parameter != null)
      {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(key, parameter);
        return AnalyticsSyncRequestFactory.CreateRequestInternal(action, (IDictionary<string, object>) parameters);
      }
      return AnalyticsSyncRequestFactory.CreateRequestInternal(action, (IDictionary<string, object>) null);
    }

    private static IAnalyticsSyncRequest CreateRequestInternal(
      AnalyticsManager.PlayerDataAction action,
      IDictionary<string, object> parameters)
    {
      AnalyticsSyncRequest analyticsSyncRequest = new AnalyticsSyncRequest(action);
      // A null or empty dictionary skips AddRange and leaves the request empty.
      if (parameters != null && parameters.Count > 0)
        analyticsSyncRequest.AddRange(parameters);
      return (IAnalyticsSyncRequest) analyticsSyncRequest;
    }
  }
}
