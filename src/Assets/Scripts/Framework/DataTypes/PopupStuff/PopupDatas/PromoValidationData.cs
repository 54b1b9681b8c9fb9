/*
 * Checks whether promotional popup data can be shown and records each failed check as a separate
 * flag. FromPromoData returns the empty form when the data is null or has no content image URL.
 * Otherwise the private constructor checks what the popup type requires and queries the Facebook
 * and incentive services once, so the flags are a snapshot taken at creation. IsValid combines the
 * flags on each read, and GetErrorValidationString formats them as text.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;

namespace PirateKings.Framework.DataTypes
{
    public class PromoValidationData
    {
        /// <summary>
        /// Empty form: only PromoDataEmpty follows the argument, which both callers pass as true.
        /// All other flags stay false.
        /// </summary>
        private PromoValidationData(bool isEmpty)
        {
            PremiumItemId = string.Empty;
            PromoDataEmpty = isEmpty;
            IsInTutorial = false;
            MissingContentImage = false;
            MissingButtonImage = false;
            TypeIsNone = false;
            AppStoreOnWeb = false;
            NoExtraData = false;
        }

        private PromoValidationData(PromotionalPopupData promoData, bool isInTutorial)
        {
            // A null ExtraData becomes an empty id, and the id is lowercased, so "Pack_01" becomes
            // "pack_01".
            PremiumItemId = promoData.ExtraData ?? string.Empty;
            PremiumItemId = PremiumItemId.ToLower();

            PromotionalPopupType popupType = promoData.PromotionalPopupType;
            bool missingContentImage = string.IsNullOrEmpty(promoData.ContentImageURL);
            // Only InAppPurchase and NoButton popups may leave out the button image. For example,
            // a Redirect with an empty ActionButtonImageURL is flagged.
            bool missingButtonImage = (popupType != PromotionalPopupType.InAppPurchase &&
                                        popupType != PromotionalPopupType.NoButton &&
                                       string.IsNullOrEmpty(promoData.ActionButtonImageURL));

            // A dynamic IAP button is allowed only on InAppPurchase popups.
            bool inconsistentDynamicButton = promoData.UseDynamicIAPButton
                                        && promoData.PromotionalPopupType != PromotionalPopupType.InAppPurchase;

            bool typeIsNone = popupType == PromotionalPopupType.None;
            bool appStoreOnWeb = false;
            // Redirect and InAppPurchase popups need ExtraData, which also supplies PremiumItemId.
            bool noExtraData = (popupType == PromotionalPopupType.Redirect || popupType == PromotionalPopupType.InAppPurchase) &&
                                string.IsNullOrEmpty(promoData.ExtraData);

            // A request for the friends permission is flagged when that permission has already
            // been granted.
            bool inconsistentFriendsPermission =
                popupType == PromotionalPopupType.FacebookFriendsPermission &&
                JellyServiceLocator.PirateKingsFacebook.IsFriendsPermissionGranted;

            // Rewarded video promos are flagged when no video is available or when the main screen
            // cap has been reached.
            bool reachedMaxRvFill = popupType == PromotionalPopupType.RewardedVideo &&
                !JellyServiceLocator.IncentiveManager.IsVideosAvailable;

            bool reachedMaxVideoCap = popupType == PromotionalPopupType.RewardedVideo &&
                JellyServiceLocator.IncentiveManager.ReachedMainscreenRVMaxCap;

            // A special bundle sale needs its bundle offer data.
            bool noPromoBundleData = popupType == PromotionalPopupType.SpecialBundleSale &&
                                    promoData.PromoPopupBundleOffer == null;

            PromoDataEmpty = false;
            IsInTutorial = isInTutorial;
            MissingContentImage = missingContentImage;
            MissingButtonImage = missingButtonImage;
            InconsistentDynamicButton = inconsistentDynamicButton;
            TypeIsNone = typeIsNone;
            AppStoreOnWeb = appStoreOnWeb;
            NoExtraData = noExtraData;
            InconsistentFriendsPermission = inconsistentFriendsPermission;
            IsReachedMaxRVFill = reachedMaxRvFill;
            IsReachedMaxVideoCap = reachedMaxVideoCap;
            NoPromoBundleData = noPromoBundleData;
        }

        public string PremiumItemId { get; private set; }

        public bool PromoDataEmpty { get; private set; }

        public bool IsInTutorial { get; private set; }

        public bool MissingContentImage { get; private set; }

        public bool MissingButtonImage { get; private set; }

        public bool TypeIsNone { get; private set; }

        public bool AppStoreOnWeb { get; private set; }

        public bool NoExtraData { get; private set; }

        public bool InconsistentDynamicButton { get; private set; }

        /// <summary>
        /// Recomputed from the stored flags on each read; the services are not queried again.
        /// </summary>
        public bool IsValid { get { return GetIsValid(); } }

        public bool InconsistentFriendsPermission { get; private set; }

        public bool IsReachedMaxRVFill { get; private set; }

        public bool IsReachedMaxVideoCap { get; private set; }

        public bool NoPromoBundleData { get; private set; }

        public static PromoValidationData FromPromoData(PromotionalPopupData data, bool isInTutorial)
        {
            if (data == null || string.IsNullOrEmpty(data.ContentImageURL))
            {
                return new PromoValidationData(true);
            }

            return new PromoValidationData(data, isInTutorial);
        }

        public static PromoValidationData GetEmpty()
        {
            return new PromoValidationData(true);
        }

        private bool GetIsValid()
        {
            // Empty data is invalid whatever the other flags say.
            if (PromoDataEmpty)
            {
                return false;
            }

            // Any single true flag makes the data invalid. For example, a RewardedVideo promo with
            // no video available returns false even if every other check passes.
            bool hasValidationError =
                IsInTutorial ||
                MissingContentImage ||
                MissingButtonImage ||
                AppStoreOnWeb ||
                TypeIsNone||
                NoExtraData ||
                InconsistentDynamicButton ||
                InconsistentFriendsPermission ||
                IsReachedMaxRVFill ||
                IsReachedMaxVideoCap ||
                NoPromoBundleData;

            return
                !hasValidationError;
        }

        /// <summary>
        /// Lists the check flags but not PromoDataEmpty or PremiumItemId, so an empty instance
        /// prints every flag as false.
        /// </summary>
        public string GetErrorValidationString()
        {
            return string.Format("InTutorial: {0}, MissingContentImage: {1}, MissingButtonImage: {2}, AppStoreOnWeb: {3}, TypeIsNone: {4}," +
                " NoExtraData: {5}, InconsistentDynamicButton: {6}, InconsistentFriendsPermission: {7}, IsReachedMaxRVFill: {8}, IsReachedMaxVideoCap: {9}, " +
                "NoPromoBundleData: {10}",
                IsInTutorial,
                MissingContentImage,
                MissingButtonImage,
                AppStoreOnWeb,
                TypeIsNone,
                NoExtraData,
                InconsistentDynamicButton,
                InconsistentFriendsPermission,
                IsReachedMaxRVFill,
                IsReachedMaxVideoCap,
                NoPromoBundleData);

        }
    }
}
