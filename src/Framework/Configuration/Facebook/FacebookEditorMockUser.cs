/*
 * Serializable record of one mock Facebook user's name, id and access token.
 */
using System;
using UnityEngine;

namespace PirateKings.Config.Facebook
{
    [Serializable]
    public class FacebookEditorMockUser
    {
        public string UserName;
        public string UserId;
        public string UserAccessToken;
    }
}
