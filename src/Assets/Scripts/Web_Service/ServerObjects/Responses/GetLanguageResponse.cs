/*
 * Response with the language string plus share-game and wooden-chest data; the latter two are
 * CanBeNull, so check them before use.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using JetBrains.Annotations;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class GetLanguageResponse: BaseServerResponse
    {
        public string Language;
        [CanBeNull] public ShareGameLocalizedData ShareGame;
        [CanBeNull] public ChestClientData WoodenChest;
    }
}
