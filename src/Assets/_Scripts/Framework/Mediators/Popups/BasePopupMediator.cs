using strange.extensions.context.api;
using strange.extensions.mediation.impl;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.Popups;
using UnityEngine;
using MideRel.Extensions;
using System;

namespace PirateKings.Framework.Mediators
{
    /// <summary>
    /// Base class for the Popup Mediators implementing Popup Manager API and all base Popup mediators should inherit from it.
    /// </summary>
    public class BasePopupMediator<T> : Mediator where T : PopupData
    {
        #region Properties

        [Inject]
        public T PopupData
        {
            get;
            set;
        }

        [Inject]
        public PopupClosedSignal PopupClosedSignal
        {
            get;
            set;
        }

        [Inject]
        public ClosePopupRequestSignal PopupCloseRequest
        {
            get;
            set;
        }

        #endregion // Properties

        #region strange.extensions.mediation.impl.Mediator

        public override void OnRegister()
        {
            SubscribeToManagerSignals();
            Initialize();
        }

        public override void OnRemove()
        {
            UnsubscribeFromManagerSignals();
            Remove();
        }

        #endregion // strange.extensions.mediation.impl.Mediator

        #region Virtual methods

        protected virtual void Initialize()
        {
        }

        protected virtual void Remove()
        {
        }

        #endregion // Virtual methods

        #region BasePopupMediator

        /// <summary>
        /// Closes the selected view.
        /// </summary>
        /// <param name="view">The view.</param>
        protected void CloseView(strange.extensions.mediation.impl.View view)
        {
            OnRemove();
            UnityEngine.Object.Destroy(view.gameObject);
            PopupClosedSignal.Dispatch(PopupData.PopupName);
        }

        #endregion // BasePopupMediator

        #region PopupCloseRequest

        private void SubscribeToManagerSignals()
        {
            PopupCloseRequest.AddListener(OnClosePopupRequested);
        }

        private void UnsubscribeFromManagerSignals()
        {
            PopupCloseRequest.RemoveListener(OnClosePopupRequested);
        }

        private void OnClosePopupRequested(PopupNamesType popupType)
        {
            if ((PopupData != null) && (PopupData.PopupName == popupType))
            {
                ClosePopupRequested();
            }
        }

        /// <summary>
        /// This function should be overridden for popups that require
        /// a popup manager call to close them (i.e. when using JellyServiceLocator.PopupsManager
        /// to open the popup).
        /// Client responsibility to add a listener in mediator's OnRegister
        /// and remove in OnRemove.
        /// </summary>
        protected virtual void ClosePopupRequested()
        {

        }
        #endregion
    }
}
