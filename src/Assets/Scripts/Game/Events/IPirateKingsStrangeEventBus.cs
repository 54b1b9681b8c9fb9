/*
 * Lets code ask for a popup by its PopupNamesType through RequestPopup and the
 * StrangePopupRequested event.
 */
using System;
using PirateKings.Framework.DataTypes;

namespace PirateKings.Game.Events
{
    public interface IPirateKingsStrangeEventBus
    {
        event Action<PopupNamesType> StrangePopupRequested;

        void RequestPopup(PopupNamesType popupName);
    }
}
