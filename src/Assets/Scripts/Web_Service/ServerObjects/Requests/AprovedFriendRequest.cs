namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class AprovedFriendRequest : BasePlayerRequest
    {
        public string PlayerId;

        public AprovedFriendRequest(string secretKey, string sessionToken, string businessToken, string friendSecretKey) : base(secretKey, sessionToken, businessToken)
        {
            this.PlayerId = friendSecretKey;
        }
    }
}
