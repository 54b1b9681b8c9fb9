/*
 * Request for the friends list, with a timestamp beside the base credentials.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class GetFriendsRequest : BasePlayerRequest
    {
        public long EpochTimeStamp;

        public GetFriendsRequest(string secretKey, string sessionToken, string businessToken, long unixTimeStamp) : base(secretKey, sessionToken, businessToken)
        {
            
            // The unixTimeStamp argument is stored in EpochTimeStamp as a long; the constructor
            // neither checks nor converts it.
            EpochTimeStamp = unixTimeStamp;
        }
    }
}
