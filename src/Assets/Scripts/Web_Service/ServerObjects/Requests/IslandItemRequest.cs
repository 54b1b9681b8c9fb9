/*
 * Request naming one island item type, as a string, to act on with the player's base credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class IslandItemRequest : BasePlayerRequest
    {
        public string ItemType;

        public IslandItemRequest(string secretKey, string sessionToken, string businessToken, string itemType) : base(secretKey, sessionToken, businessToken)
        {
            this.ItemType = itemType;
        }
    }
}
