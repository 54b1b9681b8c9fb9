/*
 * Logs a premium store open event, then shows the store in the top wood bar with the signal data
 * passed to the constructor. The analytics record carries the button used and any promo popup
 * extra data. When they apply, it also carries the special offer package id and the offer's
 * formatted remaining time.
 */
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Game;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using strange.extensions.command.impl;
using PirateKings.Input;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Managers.Analytics;
using PirateKings.Framework.Helpers;

namespace PirateKings.Assets.Scripts.Framework.Commands.PremiumStore
{
    public class ShowPremiumStoreCommand : Command
    {
        [Inject] public ITopWoodBar TopWoodBar { get; set; }
        [Inject] public ISpecialOfferBundleDataManager SpecialOfferBundleManager { get; set; }
        
        private readonly ShowPremiumStoreSignalData _data;
        
        public ShowPremiumStoreCommand(ShowPremiumStoreSignalData data)
        {
            _data = data;
        }

        public override void Execute()
        {
            // Both values stay empty strings when there is no special offer or it has no time
            // limit, so the analytics record never gets null here.
            var popupSpecialOfferPackageId = string.Empty;
            if (SpecialOfferBundleManager.HasSpecialOffer) popupSpecialOfferPackageId = SpecialOfferBundleManager.PackageId;
            var popupSpecialOfferRemainingTime = string.Empty;
            if (SpecialOfferBundleManager.IsTimeLimited) popupSpecialOfferRemainingTime = TimersTimeDefaultFormatHelper.GetFormatedTime(SpecialOfferBundleManager.CalculateRemainingTimeSeconds());
            
            var heistAnalyticsData = new PremiumStoreAnalytics(_data.ButtonUsedToOpenStore, _data.PromoPopupExtraData, popupSpecialOfferPackageId, popupSpecialOfferRemainingTime);
            AnalyticsManager.LogStoreOpen(heistAnalyticsData);
            TopWoodBar.Show(TopWoodBarContentType.PremiumStore, null, _data);
        }
    }
}
