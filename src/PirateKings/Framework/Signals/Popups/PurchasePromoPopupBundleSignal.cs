using System.Collections.Generic;
using PirateKings.Framework.DataTypes.Store;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class PurchasePromoPopupBundleSignal : Signal
    {
        public string PremiumPackageId { get; set; }
        public List<BundleItem> BundleItems { get; set; }
        public bool IsOneTimeOffer { get; set; }
    }
}
