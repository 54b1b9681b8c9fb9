using System;
using Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Store;

namespace PirateKings.Framework.Services
{
    public interface IPromoService
    {
        event Action Initialized;

        bool IsInitialized { get; }

        bool HasQueuedActions { get; }

        NavigationIconData NavigationIcon { get; }

        PromotionalPopupData SourceDataPopupA { get; }

        PromotionalPopupData SourceDataPopupB { get; }

        void Initialize(PromotionalPopupData popupA, PromotionalPopupData popupB, NavigationIconData navigationIcon);

        PromotionalPopupData GetDataForPopup(PromoPopupSerialNumberType popup);

        PromoValidationData GetValidationDataForPopup(PromoPopupSerialNumberType popup);

        void TriggerPopupsQueue();

        void ShowPopupLinkedToNavButton();

        void ReportPopupSuccessfullyDisplayed(bool triggeredByNavButton);
    }
}
