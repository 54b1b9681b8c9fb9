/*
 * Carries one server request's id, URL, body bytes and headers to handlers; the private setters
 * mean only the constructor assigns them.
 */
using System.Collections.Generic;

namespace MideRel.ServerComms.EventArguments
{
    public class ServerRequestEventArgs
    {
        /// <summary>
        /// Stores the given array and dictionary references as they are, so later changes to them
        /// by the caller show through these properties.
        /// </summary>
        public ServerRequestEventArgs(int requestId, string url, byte[] postData, Dictionary<string, string> headers)
        {
            RequestId = requestId;
            Url = url;
            PostData = postData;
            Headers = headers;
        }

        public int RequestId
        {
            get;
            private set;
        }

        public string Url
        {
            get;
            private set;
        }

        public byte[] PostData
        {
            get;
            private set;
        }

        public Dictionary<string, string> Headers
        {
            get;
            private set;
        }
    }
}
