/*
 * Popup data built from a video bonus claim response. It casts the response's prize type to the
 * chest prize type, marks the popup as an effects popup and picks a background based on that
 * prize.
 */
using PirateKings.GUI.Darkbackground;

namespace PirateKings.Framework.DataTypes
{
    public class VideoBonusClaimResponseData : PopupData
    {
        private ChestsTriggerController.ChestPrizeType _chestPrizeType;

        public VideoBonusClaimResponseData( VideoBonusClaimResponse videoBonusClaimResponse )
        {
            VideoBonusClaimResponse = videoBonusClaimResponse;
            // The cast takes the numeric prize type as it is, so both enums need matching values;
            // a null response or prize throws here.
            _chestPrizeType = (ChestsTriggerController.ChestPrizeType)VideoBonusClaimResponse.Prize.PrizeType;
            IsFxPopup = true;
            
             // Pirate avatar prizes, special or plain, request no background, and every other
             // prize requests the half-black background.
             bool isBlackBackground = ChestPrizeType == ChestsTriggerController.ChestPrizeType.SpecialPirateAvatar || 
                                      ChestPrizeType == ChestsTriggerController.ChestPrizeType.PirateAvatar;
             
            if (isBlackBackground)
            {
                RequestedBackground = StrangeUguiDarkBackgrounds.BackgroundType.None;
            }
            else
            {
                RequestedBackground = StrangeUguiDarkBackgrounds.BackgroundType.HalfBlack;
            }
        }

        public VideoBonusClaimResponse VideoBonusClaimResponse { get; private set; }

        public ChestsTriggerController.ChestPrizeType ChestPrizeType
        {
            get { return _chestPrizeType; }
        }
    }
}
