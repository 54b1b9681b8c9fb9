using MideRel.Extensions;
using MideRel.ServerComms.GameServerComms;
using MideRel.Utils;
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace PirateKings.CloudAnalytics
{
    /// <summary>
    /// Communicator class which holds the logic to create and send events to a web service
    /// </summary>
    public class CloudAnalyticsCommunicator
    {
        /// <summary>
        /// The default timeout of waiting for the web request to get a responce.
        /// </summary>
        public const float TIMEOUT_SECS = 30.0f;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudAnalyticsCommunicator"/> class.
        /// </summary>
        /// <param name="serverBaseAddress">Base address of the analytics server</param>
        public CloudAnalyticsCommunicator(string serverBaseAddress)
        {
            ChangeAnalyticsUrl(serverBaseAddress);
        }

        /// <summary>
        /// Gets or sets the analytics server base address.
        /// </summary>
        /// <value>
        /// The analytics server base address.
        /// </value>
        public string ServerBaseAddress { get; set; }

        /// <summary>
        /// Changes the analytics URL to point to a different server
        /// </summary>
        /// <param name="newAddress">The new address to promote analytics to</param>
        public void ChangeAnalyticsUrl(string newAddress)
        {
            ServerBaseAddress = newAddress;
        }

        /// <summary>
        /// Sends a web request to the analytics web service
        /// </summary>
        /// <typeparam name="TRequest">The type of the request being sent</typeparam>
        /// <param name="endPoint">The end point of the web service to target</param>
        /// <param name="request">The request being made</param>
        public void SendRequest<TRequest>(string endPoint, TRequest request, Action<ServerResponse> callback = null)
            where TRequest : class
        {
            var jsonReqeust = JsonUtil.Serialize(request);
            var url = BuildUrl(endPoint);
            JBMonoHelper.HelperGameObject.StartCoroutine(SendWebRequest(url, jsonReqeust, callback));
        }

        private string BuildUrl(string endPoint)
        {
            var absolutleUrlBuilder = new Uri(string.Format("{0}/{1}", ServerBaseAddress, endPoint));
            return absolutleUrlBuilder.AbsoluteUri;
        }

        private IEnumerator SendWebRequest(string url, string postData, Action<ServerResponse> callback)
        {
            //Sending with timeout
            var timeout = Time.time + TIMEOUT_SECS;

            var webRequest = new WWW(url, Encoding.ASCII.GetBytes(postData));

            while (!webRequest.isDone && webRequest.error == null && Time.time < timeout)
            {
                yield return null;
            }

            ResponseStatusType responseStatus = ResponseStatusType.Ok;
            var errorMessage = string.Empty;

            if (!webRequest.isDone)
            {
                responseStatus = ResponseStatusType.Timeout;
                errorMessage = string.Format("Timeout on gcp request {0}.", url);
            }
            else if (webRequest.error != null)
            {
                responseStatus = ResponseStatusType.Fail;
                errorMessage = webRequest.error;
            }

            var response = new ServerResponse(0, responseStatus, string.Empty, errorMessage, 0);

            callback.SafeInvoke(response);
        }
    }
}
