/*
 * Describes a promo popup purchase bundle: premium item id, bundle contents, price tier and a
 * one-time flag. IsValid is recomputed on each read and needs both a non-empty item id and at
 * least one bundle item.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes.Store;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Store
{
    public class PromoPopupBundlePremiumPackage
    {
        public String PremiumItemID;
        public List<BundleItem> BundleItems;
        public int PriceTier;
        public bool IsOneTimeOffer;

        public bool IsValid
        {
            get{
                return this.GetIsValid();
            }
        }

        private bool GetIsValid()
        {
            if( String.IsNullOrEmpty( this.PremiumItemID ) ){
                return false;
            }

            if( this.BundleItems.IsNullOrEmpty() ){
                return false;
            }

            return true;
        }
    }
}
