/*
 * Request to attack back for a revenge entry named by RevengeIndex, with an item type; both are
 * strings sent alongside the base credentials.
 */
using UnityEngine;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class AttackRevengeRequest : BasePlayerRequest
    {
        public string RevengeIndex;
        public string ItemType;

        public AttackRevengeRequest(string secretKey, string sessionToken, string businessToken, string revengeIndex, string itemType) : base(secretKey, sessionToken, businessToken)
        {
            this.RevengeIndex = revengeIndex;
            this.ItemType = itemType;
        }
    }
}
