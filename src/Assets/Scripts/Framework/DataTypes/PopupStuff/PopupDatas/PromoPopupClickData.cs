/*
 * Property bag holding a promotional popup's identity, offer item or bundle, price tier, store
 * restrictions and the time it was shown. It does not derive from PopupData, so it has no
 * background or exists-behaviour settings. Most of its properties share names and types with
 * PromoPopupData.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes.Store;
using System.Collections.Generic;

namespace PirateKings.Framework.DataTypes
{
    public class PromoPopupClickData
    {
        public PromoPopupClickData() { }

        public PromoPopupSerialNumberType PopupSerialNumber { get; set; }
        public string PopupGroupType { get; set; }
        public PromotionalPopupType PopupType { get; set; }
        public string PremiumItemId { get; set; }
        public List<BundleItem> BundleItems { get; set; }
        public bool IsOneTimeOffer { get; set; }
        public int PromoPopupBundlePriceTier { get; set; }
        public string ExtraData { get; set; }
        public string PromotionId { get; set; }
        public InAppType PremiumItemType { get; set; }
        public string AppleIapItemIdsRestriction { get; set; }
        public string GoogleIapItemIdsRestriction { get; set; }
        /// <summary>
        /// Only this property has no counterpart in PromoPopupData.
        /// </summary>
        public float ShownAtTime { get; set; }
    }
}
