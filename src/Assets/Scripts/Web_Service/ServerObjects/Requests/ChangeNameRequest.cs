/*
 * Request to change the player's name and avatar together, sent with the base credentials; both
 * new values are plain strings that the constructor stores without checks.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class ChangeNameRequest : BasePlayerRequest
    {
        
        public string NewName;
        public string NewAvatar;

        public ChangeNameRequest(string secretKey, string sessionToken, string businessToken, string newName, string newAvatar) : base(secretKey, sessionToken, businessToken)
        {
            this.NewName = newName;
            this.NewAvatar = newAvatar;
        }
    }
}
