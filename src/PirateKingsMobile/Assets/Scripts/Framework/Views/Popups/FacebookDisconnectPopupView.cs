/*
 * Confirms a Facebook disconnect: cancel is reported as the base CloseClicked, and only the
 * disconnect button raises DisconnectClicked.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Views;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    public class FacebookDisconnectPopupView : BasePopupView
    {
        #region Event-related fields
        
        public event Action DisconnectClicked;
        
        #endregion
        
        #region Public methods

        public void CancelButtonClicked()
        {
            ReportCloseClicked();
        }

        public void DisconnectButtonClicked()
        {
            DisconnectClicked.SafeInvoke();
        }

        #endregion
    }
}
