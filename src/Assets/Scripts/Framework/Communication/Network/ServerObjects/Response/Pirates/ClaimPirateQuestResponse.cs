/*
 * Server reply to claiming a pirate quest that adds one PirateQuest, NewQuest, to the base
 * response fields.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.DataTypes.PirateQuests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class ClaimPirateQuestResponse : BaseServerResponse
    {
        public PirateQuest NewQuest;
    }
}
