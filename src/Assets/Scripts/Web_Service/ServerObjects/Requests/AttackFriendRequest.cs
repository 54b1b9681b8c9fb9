/*
 * Request to attack a friend's island with an item type.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using UnityEngine;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class AttackFriendRequest : BasePlayerRequest
    {
        public string PlayerId;
        public string ItemType;

        public AttackFriendRequest(string secretKey, string sessionToken, string businessToken, string friendSecretKey, string itemType) : base(secretKey, sessionToken, businessToken)
        {
            // PlayerId receives friendSecretKey, so the target is named by the friend's secret
            // key.
            this.PlayerId = friendSecretKey;
            this.ItemType = itemType;
        }
    }
}
