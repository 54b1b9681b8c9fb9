/*
 * Request to skip a pirate quest, sent with the base credentials and the quest id.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SkipPirateQuestRequest : BasePlayerRequest
    {
        public SkipPirateQuestRequest(string secretKey, string sessionToken, string businessToken, string questId)
            : base(secretKey, sessionToken, businessToken)
        {
            QuestId = questId;
        }

        public string QuestId
        {
            // QuestId can be set only by the constructor, so each skip request targets one quest
            // fixed at creation.
            get; private set;
        }
    }
}
