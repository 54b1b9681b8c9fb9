/*
 * Server reply to buying a pirate avatar, with the avatar gained, duplicate details, chest data
 * and the pirate credit totals.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
	public class BuyPirateAvatarResponse : BaseServerResponse
	{
		public bool IsNew;
		public string Level;
		public string PirateAvatar;
		public string DuplicateAvatarId;
		public int Version;
		public int ChestID;
		public bool HasAllPirates;
		public long TotalPirateCredits;
		public long PirateCreditsAmount;
		public long CreditAdded;
		public PirateAvatarChestOrigin Origin;
	}
}
