/*
 * Serves as the base for the popup views here: derived views raise PopupShow and CloseClicked
 * through the two protected report methods, so listeners subscribe to the same events on any
 * subclass.
 */
using System;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Views
{
    public class BasePopupView : View
    {
        #region Event related fields

        public event Action PopupShow;
        public event Action CloseClicked;

        #endregion

        #region Event callers

        protected void ReportPopupShown()
        {
            PopupShow.SafeInvoke();
        }

        protected void ReportCloseClicked()
        {
            CloseClicked.SafeInvoke();
        }

        #endregion
    }
}
