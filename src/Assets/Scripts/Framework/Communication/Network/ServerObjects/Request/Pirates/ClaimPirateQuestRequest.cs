/*
 * Request to claim a pirate quest, carrying the base credentials and the quest id.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class ClaimPirateQuestRequest: BasePlayerRequest
    {
        public ClaimPirateQuestRequest(string secretKey, string sessionToken, string businessToken, string questId)
            : base(secretKey, sessionToken, businessToken)
        {
            QuestId = questId;
        }

        public string QuestId
        {
            // Private setter: QuestId is fixed by the constructor and can't be changed by other
            // code afterwards.
            get; private set;
        }
    }
}
