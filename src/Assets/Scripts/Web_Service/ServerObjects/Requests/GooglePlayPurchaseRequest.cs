/*
 * Request that reports a Google Play purchase: the item id, the receipt signature and the sale
 * type it was bought under, plus the base credentials.
 */
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Types;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class GooglePlayPurchaseRequest : BasePlayerRequest
    {
        public string ItemId;
        public string ReceiptSignature;
        public TriggeredPremiumStoreSaleType SaleType;

        public GooglePlayPurchaseRequest(string secretKey, string sessionToken, string businessToken, string itemId, string receiptSignature, TriggeredPremiumStoreSaleType saleType) : base(secretKey, sessionToken, businessToken)
        {
            this.ItemId = itemId;
            this.ReceiptSignature = receiptSignature;
            // The constructor copies all three values as given and does not check the signature.
            this.SaleType = saleType;
        }
    }
}
