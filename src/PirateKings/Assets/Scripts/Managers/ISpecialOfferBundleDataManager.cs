using System;
using System.Collections.Generic;
using PirateKings.Framework.DataTypes.Store;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers
{
    public interface ISpecialOfferBundleDataManager
    {
        bool IsBanner { get; }
        bool IsOneTimeOffer { get; }
        List<BundleItem> BundleItems { get; }
        bool HasSpecialOffer { get; }
        bool IsImageLoaded { get; }
        Sprite ImageSprite { get; }
        bool IsBundleDataValid { get; }
        Color? LightestButtonColor { get; }
        Color? DarkestButtonColor { get; }
        bool IsTimeLimited { get; }
        string PackageId { get; }
        bool IsOneTimeOfferBought { get; }
        string BundleAnalyticsJson { get; }
        DateTime SendRemainderPushAt { get; }
        bool ShouldSendRemainder { get; }
        string RemainderPushMessage { get; }

        void SetupNoSpecialOffer();
        void SetupSpecialOffer(SpecialOfferPremiumPackage data);
        void MarkOneTimeOfferBought();
        int CalculateRemainingTimeSeconds();
    }
}
