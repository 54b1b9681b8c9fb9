/*
 * Request to view another player's island; PlayerId is filled from the playerSecretKey argument,
 * so it holds a secret key.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class ViewPlayerIslandRequest : BasePlayerRequest
    {
        public string PlayerId;

        public ViewPlayerIslandRequest(string secretKey, string sessionToken, string businessToken, string playerSecretKey) : base(secretKey, sessionToken, businessToken)
        {
            this.PlayerId = playerSecretKey;
        }
    }
}
