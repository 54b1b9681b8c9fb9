using System;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;

namespace PirateKings.Game.Events
{
    public class PirateKingsesStrangeEventBus : IPirateKingsStrangeEventBus
    {
        public event Action<PopupNamesType> StrangePopupRequested;

        public void RequestPopup(PopupNamesType popupName)
        {
            StrangePopupRequested.SafeInvoke(popupName);
        }
    }
}
