/*
 * Describes a store special offer, which is either a banner that needs an image URL or a
 * purchasable bundle that needs a premium item id and items. A time-limited offer also needs time
 * remaining. Validity is recomputed on each read of IsValid, and helpers give the bundle's summed
 * amount and the push lead time in seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PirateKings.Framework.DataTypes.Store
{
    public class SpecialOfferPremiumPackage
    {
        public bool IsTimeLimited;
        public int RemainingTime;
        public String ImageURL;
        public String PremiumItemID;
        public bool IsOneTimeOffer;
        public bool IsBanner;
        public List<BundleItem> BundleItems;

        public int SendPushMinutesBeforeEnds;
        public string EndingPushMessage;

        public string ButtonColorA;
        public string ButtonColorB;
        public string StrokeColor;
        public int PriceTier;

        public SpecialOfferPremiumPackage()
        {
        }

        public override string ToString()
        {
            return string.Format("IsTimeLimited: {0}, RemainingTime: {1}, ImageURL: {2}, PremiumItemID: {3}, IsOneTimeOffer: {4}, IsBanner: {5}",
                IsTimeLimited, RemainingTime, ImageURL, PremiumItemID, IsOneTimeOffer, IsBanner);
        }

        private bool GetIsValid()
        {
            // Banners need only the image; the id and item checks below apply only to non-banner
            // offers.
            if(IsBanner && String.IsNullOrEmpty(ImageURL))
            {
                return false;
            }
            
            if(!IsBanner && String.IsNullOrEmpty(PremiumItemID))
            {
                return false;
            }

            if(!IsBanner)
            {
                if(BundleItems == null || BundleItems.Count <= 0)
                {
                    return false;
                }
            }

            // This also applies to banners, so a time-limited offer with zero or negative
            // remaining time is invalid.
            if(IsTimeLimited && RemainingTime <= 0)
            {
                return false;
            }
            
            return true;
        }

        public long GetBundleTotalAmount()
        {
            long amount = 0;
            // Adds raw amounts across all resource types, so 500 cash and 3 spins give 503.
            foreach (var item in BundleItems)
            {
                amount += item.Amount;
            }
            return amount;
        }
        
        public double SendPushSecondsBeforeEnds
        {
            get
            {
                // For example, 15 minutes gives 900; the integer multiplication happens before the
                // conversion to double.
                return SendPushMinutesBeforeEnds * 60;
            }
        }
        
        public bool IsValid
        {
            get{ return GetIsValid(); }
        }
    }
}
