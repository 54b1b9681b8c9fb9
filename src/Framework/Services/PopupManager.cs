/*
 * Fronts the popup, background, loader and text-message views through injected signals, and each
 * method only dispatches one of them. ShowPopup also binds its data object in the cross-context
 * injector under its own type, replacing any earlier binding, before dispatching. After that,
 * anything injected with that type gets this data. A static flag and LastOpenedPopup record the
 * latest show and close requests.
 */
using System;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.Popups;
using static PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds;
using strange.extensions.mediation.api;

namespace PirateKings.Framework.Services
{
    public class PopupManager : IPopupManager
    {
        /// <summary>
        /// Static, so it is shared by all instances; ShowPopup sets it true and RequestPopupClose
        /// sets it false, with no count of how many popups are open.
        /// </summary>
        public static bool IsPopupOpened { get; set; }

        public PopupNamesType LastOpenedPopup { get; private set; }

        private strange.extensions.injector.api.ICrossContextInjectionBinder InjectionBinder { get; set; }
        private IMediationBinder MediationBinder { get; set; }


        [Inject]
        public ShowPopupSignal ShowPopupSignal { get; set; }
        [Inject]
        public PopupClosedSignal PopupClosedSignal { get; set; }
        [Inject]
        public ShowLoaderSignal ShowLoaderSignal { get; set; }
        [Inject]
        public ShowBackgroundSignal ShowBackgroundSignal { get; set; }
        [Inject]
        public HideBackgroundSignal HideBackgroundSignal { get; set; }
        [Inject]
        public BackgroundClickedSignal BackgroundClickedSignal { get; set; }
        [Inject]
        public ClosePopupRequestSignal ClosePopupRequest { get; set; }
        [Inject]
        public ShowTextMessageSignal ShowTextMessageSignal { get; set; }

        [Construct]
        public PopupManager(
            strange.extensions.injector.api.ICrossContextInjectionBinder injectionBinder,
            IMediationBinder mediationBinder)
        {
            InjectionBinder = injectionBinder;
            MediationBinder = mediationBinder;
        }

        /// <summary>
        /// Throws ArgumentNullException on null data. Unbinding first lets the same type be bound
        /// again, and the signal is dispatched only after the binding points at popupData.
        /// </summary>
        public void ShowPopup<T>(PopupNamesType popupName, T popupData) where T : PopupData
        {
            if (popupData == null)
            {
                throw new ArgumentNullException("PopupData can't be null");
            }
            IsPopupOpened = true;
            LastOpenedPopup = popupName;

            popupData.SetPopupName(popupName);
            ShowPopupRequest popup = new ShowPopupRequest(popupName, popupData);
            InjectionBinder.Unbind<T>();
            InjectionBinder.Bind<T>().ToValue(popupData).CrossContext();
            ShowPopupSignal.Dispatch(popup);
        }

        /// <summary>
        /// Popups with no data receive an EmptyPopupData, so the binding is made under
        /// EmptyPopupData.
        /// </summary>
        public void ShowPopup(PopupNamesType popupName)
        {
            EmptyPopupData data = new EmptyPopupData();
            ShowPopup(popupName, data);
        }

        /// <summary>
        /// The flag is cleared as soon as the request is dispatched, without waiting for the popup
        /// to confirm it closed.
        /// </summary>
        public void RequestPopupClose(PopupNamesType popupName)
        {
            ClosePopupRequest.Dispatch(popupName);
            IsPopupOpened = false;
        }

        public void ShowBackground(BackgroundType backgroundName, bool waitForPreviousBackgroundClose = true, bool isFxBackground = false)
        {
            ShowBackgroundSignal.Dispatch(backgroundName, waitForPreviousBackgroundClose, isFxBackground);
        }

        public void HideBackground()
        {
            HideBackgroundSignal.Dispatch();
        }

        public void ShowLoader()
        {
            ShowLoaderSignal.Dispatch(true);
        }

        public void HideLoader()
        {
            ShowLoaderSignal.Dispatch(false);
        }

        /// <summary>
        /// Null or empty messages are dropped without dispatching; showTime defaults to 2.
        /// </summary>
        public void ShowTextMessage(string message, bool disableInput, float showTime = 2)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            ShowTextMessageSignal.Dispatch(message, disableInput, showTime);
        }
    }
}
