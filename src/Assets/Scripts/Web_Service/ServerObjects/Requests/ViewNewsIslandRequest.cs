/*
 * Request to view a news island, where the entry is picked by NewsIndex, a string rather than a
 * number.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class ViewNewsIslandRequest : BasePlayerRequest
    {
        public string NewsIndex;

        public ViewNewsIslandRequest(string secretKey, string sessionToken, string businessToken, string newsIndex) : base(secretKey, sessionToken, businessToken)
        {
            this.NewsIndex = newsIndex;
        }
    }
}
