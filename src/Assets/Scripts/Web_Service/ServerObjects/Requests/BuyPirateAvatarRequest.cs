/*
 * Request to buy a pirate avatar; it has no fields beyond the three base credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class BuyPirateAvatarRequest : BasePlayerRequest
	{
		public BuyPirateAvatarRequest(string secretKey, string sessionToken, string businessToken) 
			: base(secretKey, sessionToken, businessToken)
		{
		}
	}
}
