/*
 * Response with the player's gifts and a ToString that appends them after the base response dump
 * for logging.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Web_Service.ServerObjects.DataObjects;

namespace Web_Service.ServerObjects.Responses
{
    public class GetGiftsResponse : BaseServerResponse
    {
        public List<GiftData> Gifts;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("GetGiftsResponse:");

            // The Gifts header and lines appear only when IsNullOrEmpty is false; for example,
            // three gifts add "Gifts:" and three lines.
            if (!Gifts.IsNullOrEmpty())
            {
                sb.AppendLine("Gifts:");
                
                foreach (GiftData box in Gifts)
                {
                    sb.AppendLine(box.ToStringNullOk());
                }
            }

            // Base text comes first, then the gifts section.
            return base.ToString() + sb;
        }
    }
}
