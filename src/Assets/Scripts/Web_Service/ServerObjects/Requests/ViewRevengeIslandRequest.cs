/*
 * Request to view a revenge island named by RevengeIndex, which is a string as in
 * AttackRevengeRequest.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class ViewRevengeIslandRequest : BasePlayerRequest
    {
        public string RevengeIndex;

        public ViewRevengeIslandRequest(string secretKey, string sessionToken, string businessToken, string revengeIndex) : base(secretKey, sessionToken, businessToken)
        {
            this.RevengeIndex = revengeIndex;
        }
    }
}
