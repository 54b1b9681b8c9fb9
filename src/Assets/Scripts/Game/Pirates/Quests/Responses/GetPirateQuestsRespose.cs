/*
 * Reply with a list of pirate quests and a CanSkip flag, on top of the base response fields.
 */
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.DataTypes.PirateQuests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class GetPirateQuestsRespose : BaseServerResponse
    {
        /// <summary>
        /// Stays null unless it is filled in, since the field has no initializer.
        /// </summary>
        public List<PirateQuest> Quests;
        public bool CanSkip;
    }
}
