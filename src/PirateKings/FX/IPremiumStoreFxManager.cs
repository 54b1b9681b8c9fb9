using System;
using System.Collections.Generic;
using PirateKings.Framework.DataTypes.Store;

namespace PirateKings.FX
{
    public interface IPremiumStoreFxManager
    {
        void PlaySpecialOfferAnimation(IList<BundleItem> bundleItems, Action endCallback);
    }
}
