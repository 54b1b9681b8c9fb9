using Assets.Scripts.Web_Service.ServerObjects;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class FailedToLoadPromoPopup : Signal<PromoPopupSerialNumberType> { }
}
