using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Types;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class AppStorePurchaseRequest : BasePlayerRequest
    {
        public string ItemId;
        public string TransactionId;
        public TriggeredPremiumStoreSaleType SaleType;

        public AppStorePurchaseRequest(string secretKey, string sessionToken, string businessToken, string itemId, string transactionId, TriggeredPremiumStoreSaleType saleType) : base(secretKey, sessionToken, businessToken)
        {
            this.ItemId = itemId;
            this.TransactionId = transactionId;
            this.SaleType = saleType;
        }
    }
}
