using System.Collections.Generic;

namespace MideRel.Facebook.DataTypes.Requests
{
    public class FacebookPostOpenGraphRequest
    {
        private const string GRAPH_PATH_TEMPLATE = "me/{0}:{1}";

        public FacebookPostOpenGraphRequest(string openGraphNamespace, string actionType, Dictionary<string, string> parameters)
        {
            GraphPath = string.Format(GRAPH_PATH_TEMPLATE, openGraphNamespace, actionType);
            Parameters = parameters;
        }

        public string GraphPath { get; private set; }

        public Dictionary<string, string> Parameters { get; private set; }
    }
}
