using System;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Signals.Popups;

namespace PirateKings.Framework.Services
{
    public class PromoService : IPromoService
    {
        private readonly Queue<PromoPopupSerialNumberType> _popupsQueue = new Queue<PromoPopupSerialNumberType>();

        private PromotionalPopupData _popupA;
        private PromotionalPopupData _popupB;

        [Inject]
        public ShowPromoPopupSignal ShowPromoPopupSignal { get; set; }

        public event Action Initialized;

        public bool IsInitialized { get; private set; }

        public bool HasQueuedActions
        {
            get { return _popupsQueue.Count > 0; }
        }

        public NavigationIconData NavigationIcon { get; private set; }

        public PromotionalPopupData SourceDataPopupA
        {
            get { return _popupA; }
        }

        public PromotionalPopupData SourceDataPopupB
        {
            get { return _popupB; }
        }

        public void Initialize(PromotionalPopupData popupA, PromotionalPopupData popupB, NavigationIconData navigationIcon)
        {
            _popupA = popupA;
            _popupB = popupB;
            NavigationIcon = navigationIcon;

            _popupsQueue.Clear();
            if (popupA != null)
            {
                _popupsQueue.Enqueue(PromoPopupSerialNumberType.PopupA);
            }
            if (popupB != null)
            {
                _popupsQueue.Enqueue(PromoPopupSerialNumberType.PopupB);
            }

            IsInitialized = true;
            Initialized.SafeInvoke();
        }

        public PromotionalPopupData GetDataForPopup(PromoPopupSerialNumberType popup)
        {
            return popup == PromoPopupSerialNumberType.PopupA ? _popupA : _popupB;
        }

        public PromoValidationData GetValidationDataForPopup(PromoPopupSerialNumberType popup)
        {
            return PromoValidationData.FromPromoData(GetDataForPopup(popup), TutorialManager.Instance.InTutorial);
        }

        public void TriggerPopupsQueue()
        {
            if (HasQueuedActions)
            {
                ShowPopup(_popupsQueue.Peek(), false);
            }
        }

        public void ShowPopupLinkedToNavButton()
        {
            ShowPopup(PromoPopupSerialNumberType.PopupA, true);
        }

        public void ReportPopupSuccessfullyDisplayed(bool triggeredByNavButton)
        {
            if (!triggeredByNavButton && HasQueuedActions)
            {
                _popupsQueue.Dequeue();
            }
        }

        private void ShowPopup(PromoPopupSerialNumberType popup, bool triggeredByNavButton)
        {
            ShowPromoPopupSignal.PopupToShow = popup;
            ShowPromoPopupSignal.Trigger = PromoPopupTriggerType.Intro;
            ShowPromoPopupSignal.TriggeredByNavButon = triggeredByNavButton;
            ShowPromoPopupSignal.Dispatch();
        }
    }
}
