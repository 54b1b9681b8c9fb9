/*
 * Popup payload describing one promotional offer: which popup and group it is, the premium item or
 * bundle on offer, store restrictions, and how it is drawn. It uses the base defaults, so it is
 * not shown when a popup already exists, asks for PopupBackground, and is not an FX popup. Every
 * property is publicly settable and none has an initializer, so values are filled in after
 * construction.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes.Store;
using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Framework.DataTypes
{
    public class PromoPopupData : PopupData
    {
        public PromoPopupData() { }
        public PromoPopupSerialNumberType PopupSerialNumber { get; set; }
        public bool TriggeredByNavButton { get; set; }
        public string PopupGroupType { get; set; }
        public PromotionalPopupType PopupType { get; set; }
        public InAppType PremiumItemType { get; set; }
        public bool UseDynamicIapButton { get; set; }
        public bool ShowDiscountAmount { get; set; }
        public bool ShowOldPrice { get; set; }
        /// <summary>
        /// Both textures are plain references; nothing here loads them.
        /// </summary>
        public Texture2D ContentImageTexture { get; set; }
        public Texture2D ButtonImageTexture { get; set; }
        public string PremiumItemId { get; set; }
        public string DefaultButtonColorHex { get; set; }
        public string DiscountColorHex { get; set; }
        /// <summary>
        /// These offsets start at 0 unless set, and the colour strings stay null.
        /// </summary>
        public float CloseButtonOffsetX { get; set; }
        public float CloseButtonOffsetY { get; set; }
        public float ButtonOffsetX { get; set; }
        public float ButtonOffsetY { get; set; }
        public float ContentImageCenterOffsetX { get; set; }
        public float ContentImageCenterOffsetY { get; set; }
        public string ExtraData { get; set; }
        public string PromotionId { get; set; }
        public string AppleIapItemIdsRestriction { get; set; }
        public string GoogleIapItemIdsRestriction { get; set; }
        /// <summary>
        /// Stays null until assigned, since no list is created here.
        /// </summary>
        public List<BundleItem> BundleItems { get; set; }
        public int PromoPopupBundlePriceTier { get; set; }
        public bool IsOneTimeOffer { get; set; }
    }
}
