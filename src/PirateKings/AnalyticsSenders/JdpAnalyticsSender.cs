using System;
using System.Collections.Generic;
using MideRel.Utils;
using Newtonsoft.Json;
using PirateKings.Managers.Analytics;

namespace PirateKings.AnalyticsSenders
{
    public class JdpAnalyticsSender : AbstarctAnalyticsSender
    {
        private const string LOG_FORMAT = "JDP {0}: {1}";

        public override void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
        {
            Send(eventId, parameters);
        }

        public override void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters)
        {
            Send(eventId, parameters);
        }

        public override void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters)
        {
            Send(action.ToString(), parameters);
        }

        public override void OnPlayerTransaction(DateTime time, float price)
        {
            Send("Transaction", new Dictionary<string, object> { { "time", time }, { "price", price } });
        }

        public override void OnDataSyncRequested(IAnalyticsSyncRequest request)
        {
            Send(request.Action.ToString(), request.Parameters);
        }

        private static void Send(string name, IDictionary<string, object> parameters)
        {
            string values = parameters == null ? string.Empty : JsonConvert.SerializeObject(parameters);
            Debugger.Log(string.Format(LOG_FORMAT, name, values));
        }
    }
}
