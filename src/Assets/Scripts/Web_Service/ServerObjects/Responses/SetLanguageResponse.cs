using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class SetLanguageResponse : BaseServerResponse
    {
        public ShareGameLocalizedData ShareGame;
        public ChestClientData WoodenChest;
    }
}
