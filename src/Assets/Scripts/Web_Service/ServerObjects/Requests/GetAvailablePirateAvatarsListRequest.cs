/*
 * Request for the list of available pirate avatars; it holds no fields and only forwards the
 * credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class GetAvailablePirateAvatarsListRequest : BasePlayerRequest
	{
		public GetAvailablePirateAvatarsListRequest(string secretKey, string sessionToken, string businessToken)
			: base(secretKey, sessionToken, businessToken)
		{
		}
	}
}
