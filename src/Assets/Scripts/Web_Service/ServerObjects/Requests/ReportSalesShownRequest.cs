/*
 * Request reporting which triggered premium store sale type was shown.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Types;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class ReportSalesShownRequest : BasePlayerRequest
    {
        public TriggeredPremiumStoreSaleType SaleType;

        /// <summary>
        /// Unusual order: saleType is the first argument, before the three credentials.
        /// </summary>
        public ReportSalesShownRequest(TriggeredPremiumStoreSaleType saleType, string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
            SaleType = saleType;
        }
    }
}
