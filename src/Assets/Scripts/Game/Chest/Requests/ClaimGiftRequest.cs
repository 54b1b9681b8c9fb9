/*
 * Request to claim one gift by id; unlike most requests here, giftId comes before the three
 * credentials in the constructor.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class ClaimGiftRequest : BasePlayerRequest
	{
		public string GiftId;

		public ClaimGiftRequest(string giftId, string secretKey, string sessionToken, string businessToken)
			: base(secretKey, sessionToken, businessToken)
		{
			GiftId = giftId;
		}
	}
}
