/*
 * Request to send one gift box to a list of players, carrying the box id and the GiftPlayer
 * recipients along with the credentials.
 */
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using Web_Service.ServerObjects.DataObjects;

namespace Web_Service.ServerObjects.Requests
{
    public class SendGiftBoxRequest : BasePlayerRequest
    {
        public string GiftBoxId;
        public List<GiftPlayer> Players;

        public SendGiftBoxRequest(string giftBoxId, List<GiftPlayer> players, string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
            this.GiftBoxId = giftBoxId;
            // This stores a reference to the caller's list, so later changes to that list are also
            // seen through Players.
            this.Players = players;
        }
    }
}
