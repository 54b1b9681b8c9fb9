/*
 * Response echoing the claimed gift's id; ToString adds a GiftId line after the base dump for
 * logging.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using Newtonsoft.Json;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class ClaimGiftResponse : BaseServerResponse
    {
        public string GiftId;

        public override string ToString()
        {
            return base.ToString() + string.Format("ClaimGiftResponse:\nGiftId = {0}", GiftId);
        }
    }
}
