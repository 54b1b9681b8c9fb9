/*
 * Gathers the result of receiving a pirate avatar into one read-only object, built from either an
 * avatar purchase response or a video bonus claim response. The constructors are private, so the
 * two static factories are the only way to create it. Each constructor copies the avatar, level,
 * duplicate, version, credit and origin fields and sets a fixed ChestType.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Chests;

namespace PirateKings.Framework.DataTypes
{
	public class PirateAvatarReceiveSequenceData
	{
		public bool IsNew
		{
			get; private set; }

		public string Level
		{
			get; private set; }

		public string PirateAvatar
		{
			get; private set; }

		public string DuplicateAvatarId
		{
			get; private set; }

		public int Version
		{
			get; private set; }

		public int ChestID
		{
			get; private set; }

		public bool HasAllPirates
		{
			get; private set; }

		public long TotalPirateCredits
		{
			get; private set; }

		public long PirateCreditsAmount
		{
			get; private set; }

		public long CreditAdded
		{
			get; private set; }

		public PirateAvatarChestOrigin Origin
		{
			get; private set; }

		public ChestType ChestType
		{
			get; private set; }

		public static PirateAvatarReceiveSequenceData FromAvatarBoughtResponse(BuyPirateAvatarResponse response)
		{
			return new PirateAvatarReceiveSequenceData(response);
		}

		public static PirateAvatarReceiveSequenceData FromVideoBonusClaimResponse(VideoBonusClaimResponse signal)
		{
			return new PirateAvatarReceiveSequenceData(signal);
		}

		private PirateAvatarReceiveSequenceData(BuyPirateAvatarResponse response)
		{
			IsNew = response.IsNew;
			Level = response.Level;
			PirateAvatar = response.PirateAvatar;
			DuplicateAvatarId = response.DuplicateAvatarId;
			Version = response.Version;
			ChestID = response.ChestID;
			HasAllPirates = response.HasAllPirates;
			TotalPirateCredits = response.TotalPirateCredits;
			PirateCreditsAmount = response.PirateCreditsAmount;
			CreditAdded = response.CreditAdded;
			Origin = response.Origin;
			// A purchase response always maps to the Avatar chest type.
			ChestType = ChestType.Avatar;
		}

		private PirateAvatarReceiveSequenceData(VideoBonusClaimResponse response)
		{
			// Video bonus values are read from the prize's nested BuyChestResponse, so Prize must
			// be set.
			var response2 = response.Prize.BuyChestResponse;
			
			IsNew = response2.IsNew;
			Level = response2.Level;
			PirateAvatar = response2.PirateAvatar;
			DuplicateAvatarId = response2.DuplicateAvatarId;
			Version = response2.Version;

			// ChestID takes the outer response's TotalVideosWatched, not a value from the nested
			// chest response.
			ChestID = response.TotalVideosWatched;
			
			HasAllPirates = response2.HasAllPirates;
			TotalPirateCredits = response2.TotalPirateCredits;
			PirateCreditsAmount = response2.PirateCreditsAmount;
			CreditAdded = response2.CreditAdded;
			Origin = response2.Origin;

			// A video bonus always maps to the Wooden chest type.
			ChestType = ChestType.Wooden;
		}
	}
}
