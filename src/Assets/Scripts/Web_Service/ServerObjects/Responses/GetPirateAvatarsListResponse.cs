/*
 * Response listing pirate avatars, a buy-chest button, flags for owning all pirates and for being
 * able to buy a chest, and a pirate credits amount.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Game.MyPirateAvatar.Response;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
	public class GetAvailablePirateAvatarsListResponse : BaseServerResponse
	{
		public UserPirateAvatar[] Avatars;
		public BuyChestButton BuyChestButton;

		public bool HasAllPirates;
		public bool CanBuyChest;
		public long PirateCreditsAmount;
	}
}
