using PirateKings.Framework.DataTypes.PirateQuests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class SkipPirateQuestResponse : BaseServerResponse
    {
        public PirateQuest NewQuest;
    }
}
