/*
 * Relays the watch-video popup's two button clicks as events for a listener to handle, and lets
 * that listener enable or disable the watch button.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    public class WatchVideoPopupView : BasePopupView
    {

        public event Action CloseButtonClicked;
        public event Action WatchVideoButtonClicked;
        
        [SerializeField] private Button WatchVideoButton;


        public void CloseButtonClickHandler()
        {
            CloseButtonClicked.SafeInvoke();
        }

        public void WatchVideoButtonClickHandler()
        {
            WatchVideoButtonClicked.SafeInvoke();
        }


        /// <summary>
        /// Toggles only the Button component, so the button stays visible but stops responding to
        /// clicks while disabled.
        /// </summary>
        public void SetWatchButtonActiveState( bool state )
        {
            WatchVideoButton.enabled = state;
        }
        

    
    }
}
