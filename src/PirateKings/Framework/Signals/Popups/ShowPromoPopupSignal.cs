using Assets.Scripts.Web_Service.ServerObjects;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class ShowPromoPopupSignal : Signal
    {
        public PromoPopupSerialNumberType PopupToShow { get; set; }
        public PromoPopupTriggerType Trigger { get; set; }
        public bool TriggeredByNavButon { get; set; }
    }
}
