/*
 * Request body for the analytics web service: fixed auth and game id values, the super properties
 * given at construction, and a settable event payload.
 */
using System.Collections.Generic;

namespace PirateKings.CloudAnalytics
{
    public class CloudAnalyticsRequest
    {
        private const string AUTH_VALUE = "YOUR_CLOUD_ANALYTICS_AUTH_KEY";
        private const string GAME_ID = "PK";

        public CloudAnalyticsRequest(IDictionary<string, object> superProperties)
        {
            SuperProperties = superProperties;
        }

        public string Auth
        {
            get
            {
                return AUTH_VALUE;
            }
        }

        public string GameId
        {
            get
            {
                return GAME_ID;
            }
        }

        /// <summary>
        /// Null until a caller assigns the event.
        /// </summary>
        public AbstractCloudAnalyticsEvent Data { get; set; }

        /// <summary>
        /// Holds the dictionary reference passed in, so the caller's later changes to it show here.
        /// </summary>
        public IDictionary<string, object> SuperProperties { get; private set; }
    }
}
