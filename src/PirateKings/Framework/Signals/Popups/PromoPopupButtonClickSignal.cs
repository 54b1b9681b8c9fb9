using PirateKings.Framework.DataTypes;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class PromoPopupButtonClickSignal : Signal<PromoPopupClickData> { }
}
