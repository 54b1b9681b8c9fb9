/*
 * Builds video bonus claim and steal island hint responses from a FakePlayIncentiveVideoSignal.
 * Avatar prizes get a fixed pirate avatar purchase attached, a Nothing prize becomes
 * NothingWithWalk with an amount of 1, and other prizes copy the signal's type and amount. Every
 * claim response reports 2 remaining video bonuses and ErrorCode OK.
 */
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.Signals.IncentiveReward;
using Web_Service.ServerObjects.Responses;

namespace PirateKings.Framework.Helpers
{
    public static class IncentiveVideoFakeResponseHelper
    {
        public static VideoBonusClaimResponse CreatePiratePrizeFromFakeSignal(FakePlayIncentiveVideoSignal signal)
        {
            // Both avatar prize types take the avatar path; everything else, including Nothing,
            // goes to CreateCommonClaimResponse.
            switch (signal.PrizeType)
            {
                case ChestsTriggerController.ChestPrizeType.PirateAvatar:
                case ChestsTriggerController.ChestPrizeType.SpecialPirateAvatar:
                    return CreatePirateAvatarClaimResponse(signal);

                default:
                    return CreateCommonClaimResponse(signal);
            }
        }

        public static VideoStealIslandHintResponse CreateVideoStealIslandHintResponse(FakePlayIncentiveVideoSignal signal)
        {
            // Random.Range with int bounds excludes the upper one, so IslandIndex is 0, 1 or 2.
            return new VideoStealIslandHintResponse
            {
                ErrorCode = ErrorCodeType.OK,
                StealHint = new StealIslandHintResponse
                {
                    IslandIndex = UnityEngine.Random.Range(0, 3)
                }
            };
        }

        private static VideoBonusClaimResponse CreateCommonClaimResponse(FakePlayIncentiveVideoSignal signal)
        {
            if (signal.PrizeType == ChestsTriggerController.ChestPrizeType.Nothing)
            {
                return CreateDefaultResponse();
            }

            // The enum is stored as its int value, and a missing signal amount stays null rather
            // than becoming 0.
            int prizeTypeInt = (int)signal.PrizeType;
            ChestPrizeResponse prize = new ChestPrizeResponse
            {
                PrizeType = prizeTypeInt,
                Amount = signal.Amount != null ? (long?)signal.Amount.Value : null
            };

            var response = new VideoBonusClaimResponse
            {
                RemainingVideoBonuses = 2,
                Prize = prize,
                ErrorCode = ErrorCodeType.OK
            };

            return response;
        }

        private static VideoBonusClaimResponse CreateDefaultResponse()
        {
            // A Nothing prize is reported as NothingWithWalk with an amount of 1, not as Nothing.
            int prizeTypeInt = (int)ChestsTriggerController.ChestPrizeType.NothingWithWalk;

            ChestPrizeResponse prize = new ChestPrizeResponse
            {
                PrizeType = prizeTypeInt,
                Amount = 1
            };

            var response = new VideoBonusClaimResponse
            {
                RemainingVideoBonuses = 2,
                Prize = prize,
                ErrorCode = ErrorCodeType.OK
            };

            return response;
        }

        private static VideoBonusClaimResponse CreatePirateAvatarClaimResponse(FakePlayIncentiveVideoSignal signal)
        {
            int prizeTypeInt = (int)signal.PrizeType;

            ChestPrizeResponse prize = new ChestPrizeResponse
            {
                PrizeType = prizeTypeInt,
                Amount = signal.Amount != null ? (long?)signal.Amount.Value : null
            };
            // The purchase data is fixed and does not depend on the signal: a new common avatar
            // from a wooden chest, no duplicate, no credits added, and 10000 total pirate credits.
            prize.BuyChestResponse = new global::Assets.Scripts.Web_Service.ServerObjects.Responses.BuyPirateAvatarResponse
            {
                ChestID = 1,
                CreditAdded = 0,
                DuplicateAvatarId = string.Empty,
                HasAllPirates = false,
                IsNew = true,
                Level = "common",
                Origin = global::Assets.Scripts.Web_Service.ServerObjects.Responses.PirateAvatarChestOrigin.WoodenChest,
                PirateAvatar = "8_common_pirate_avatar",
                PirateCreditsAmount = 0,
                TotalPirateCredits= 10000,
                Version = 1,
                ErrorCode = ErrorCodeType.OK
            };

            var response = new VideoBonusClaimResponse
            {
                RemainingVideoBonuses = 2,
                Prize = prize,
                ErrorCode = ErrorCodeType.OK
            };

            return response;
        }
    }
}
