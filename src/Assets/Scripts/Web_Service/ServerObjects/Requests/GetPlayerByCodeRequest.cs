/*
 * Request to look up a player by a code string, sent as PlayerCode alongside the base credentials;
 * the constructor does not validate it.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class GetPlayerByCodeRequest : BasePlayerRequest
    {
        public string PlayerCode;

        public GetPlayerByCodeRequest(string secretKey, string sessionToken, string businessToken, string playerCode) : base(secretKey, sessionToken, businessToken)
        {
            this.PlayerCode = playerCode;
        }
    }
}
