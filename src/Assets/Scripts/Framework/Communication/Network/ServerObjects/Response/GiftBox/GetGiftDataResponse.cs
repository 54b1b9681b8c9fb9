/*
 * Response with the player's gift boxes and the players already sent a gift; ToString appends both
 * lists after the base response dump for logging.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Web_Service.ServerObjects.DataObjects;

public class GetGiftDataResponse : BaseServerResponse
{
    public List<GiftBoxData> GiftBoxes;
    public List<GiftPlayer> AlreadySentGiftTo;

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendLine("GetGiftDataResponse:");

        // Each section, header included, is written only when IsNullOrEmpty is false for that
        // list.
        if (!GiftBoxes.IsNullOrEmpty())
        {
           sb.AppendLine("GiftBoxes:");
            
           foreach (GiftBoxData box in GiftBoxes)
           {
               sb.AppendLine(box.ToStringNullOk());
           }
        }

        if (!AlreadySentGiftTo.IsNullOrEmpty())
        {
           sb.AppendLine("GiftPlayer:");
            
           foreach (GiftPlayer player in AlreadySentGiftTo)
           {
               sb.AppendLine(player.ToStringNullOk());
           }
        }

        // Base dump comes first, then the gift sections; for example, two boxes add "GiftBoxes:"
        // and two lines.
        return base.ToString() + sb;
    }
}
