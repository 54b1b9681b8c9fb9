/*
 * Response holding the island shop's sale items as an array, along with one integer SaleId.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class GetIslandShopSaleItemsResponse : BaseServerResponse
    {
        public GUI.IslandShop.IslandShopSaleItem[] Items;
        public int SaleId;
    }
}
