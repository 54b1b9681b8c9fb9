using PirateKings.Assets.Scripts.Framework.DataTypes.Store;

namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class PromotionalPopupData
    {
        public string PromotionId;
        public PromotionalPopupType PromotionalPopupType;
        public PromotionalBackgroundType BackgroundType;
        public string ContentImageURL;
        public string ActionButtonImageURL;
        public string ExtraData;
        public InAppType PremiumItemType;
        public bool UseDynamicIAPButton;
        public bool ShowDiscountAmount;
        public bool ShowOldPrice;
        public string ButtonColorHex;
        public string DiscountColorHex;
        public float CloseButtonOffsetX;
        public float CloseButtonOffsetY;
        public float ButtonOffsetX;
        public float ButtonOffsetY;
        public float CenterPopupOffsetX;
        public float CenterPopupOffsetY;
        public string AppleIAPItemIDsRestriction;
        public string GoogleIAPItemIDsRestriction;
        public PromoPopupBundlePremiumPackage PromoPopupBundleOffer;
    }
}
