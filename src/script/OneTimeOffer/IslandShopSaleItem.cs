/*
 * Holds one sale entry's fields, and IslandShopSaleManager requests sale items from the client,
 * keeps the latest response in SaleData and passes it to SaleDataUpdated subscribers.
 */
using System;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;

namespace PirateKings.Assets.Scripts.GUI.IslandShop
{
    public class IslandShopSaleItem
    {
        public string ItemType;
        public int ItemLevel;
        public long Price;
        public int RemainingTime;
        public int SaleDuration;
    }

    public class IslandShopSaleManager
    {
        /// <summary>
        /// Null until the first response arrives; each response replaces the previous one.
        /// </summary>
        public GetIslandShopSaleItemsResponse SaleData { get; private set; }
        public event Action<GetIslandShopSaleItemsResponse> SaleDataUpdated;

        public void GetSaleData()
        {
            JellyServiceLocator.CkmClient.GetIslandShopSaleItems(OnGetIslandShopSaleItemsResponse);
        }

        private void OnGetIslandShopSaleItemsResponse(GetIslandShopSaleItemsResponse response)
        {
            SaleData = response;

            SaleDataUpdated.SafeInvoke(response);
        }
    }
}
