/*
 * Manages popups as a stack. Each show request that is not a suppressed duplicate dispatches a
 * background signal, instantiates the popup's prefab under its layer and pushes a record. Each
 * closed signal pops the top record and restores the background of the popup now on top, or hides
 * the background when none are left. The Android close hook stays attached while the stack is
 * non-empty and closes whichever popup is on top. The mediator also relays loader, background,
 * background-click and timed text-message requests to the view.
 */
namespace PirateKings.Framework.Views
{
    using System;
    using System.Collections.Generic;
    using DataTypes;
    using Framework.Services;
    using GUI.Darkbackground;
    using MideRel;
    using PirateKings.GUI.Popups;
    using Signals.Popups;
    using strange.extensions.mediation.impl;
    using UnityEngine;

    public class PopupManagerMediator : Mediator
    {
        /// <summary>
        /// The number of seconds a text message stays visible when the caller passes a delay of
        /// zero or less.
        /// </summary>
        private const float DEFAULT_SHOW_MESSAGE_DELAY = 3f;

        /// <summary>
        /// The top is the most recently shown popup. OnPopupClosed pops without checking the closed
        /// name, so it assumes the closed popup is the top one.
        /// </summary>
        private Stack<ShownPopupQueueItem> _layeredPopupsStack;

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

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
        public ClosePopupRequestSignal ClosePopupRequest { get; set; }

        [Inject]
        public PopupManagerView View { get; set; }

        [Inject]
        public BackgroundClickedSignal BackgroundClickedSignal { get; set; }

        [Inject]
        public ShowTextMessageSignal ShowTextMessageSignal { get; set; }

        [Inject]
        public AndroidInputManager AndroidInputManager { get; set; }

        public override void OnRegister()
        {
            // The stack is created before any listener is added, because every handler reads it.
            this._layeredPopupsStack = new Stack<ShownPopupQueueItem>();

            View.BackgroundClicked -= OnBackgroundClicked;
            View.BackgroundClicked += OnBackgroundClicked;

            this.ShowPopupSignal.AddListener(this.OnPopupRequestReceived);
            this.PopupClosedSignal.AddListener(this.OnPopupClosed);
            this.ShowLoaderSignal.AddListener(this.OnLoaderRequested);
            this.ShowBackgroundSignal.AddListener(this.OnBackgroundRequestReceived);
            this.HideBackgroundSignal.AddListener(this.OnHideBackgroundSignalReceived);
            this.ShowTextMessageSignal.AddListener(this.OnShowTextMessageRequested);
        }

        public override void OnRemove()
        {
            // OnRegister never adds this hook, but removing a handler that was not attached has no
            // effect, so this covers the case where popups are still open.
            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnClosePopup;
            View.BackgroundClicked -= OnBackgroundClicked;
            this.ShowPopupSignal.RemoveListener(this.OnPopupRequestReceived);
            this.PopupClosedSignal.RemoveListener(this.OnPopupClosed);
            this.ShowLoaderSignal.RemoveListener(this.OnLoaderRequested);
            this.ShowBackgroundSignal.RemoveListener(this.OnBackgroundRequestReceived);
            this.HideBackgroundSignal.RemoveListener(this.OnHideBackgroundSignalReceived);
            this.ShowTextMessageSignal.RemoveListener(this.OnShowTextMessageRequested);
        }

        private void OnPopupClosed(PopupNamesType closedPopup)
        {
            // Stack.Pop throws InvalidOperationException on an empty stack, so every closed signal
            // must follow a matching show that was pushed.
            this._layeredPopupsStack.Pop();
            // The hook is detached first and attached again only if a popup remains, so it is
            // never left attached to an empty stack.
            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnClosePopup;

            if (this._layeredPopupsStack.Count > 0)
            {
                var topShownPopup = this._layeredPopupsStack.Peek();
                AndroidInputManager.OnClosePopup += AndroidInputManagerOnClosePopup;
                PopupData dataToRestore = topShownPopup.SourceRequest.PopupData;
                // The restored popup's own background settings are reapplied, with true as the
                // last argument, where a fresh background request passes false.
                this.View.DisplayBackground(dataToRestore.RequestedBackground, dataToRestore.DontWaitForPreviousBackgroundHide, dataToRestore.IsFxPopup, true);
            }
            else
            {
                this.View.HideBackground();
            }
        }

        private void OnPopupRequestReceived(ShowPopupRequest request)
        {
            var isPopupPresent = IsPopupPresentInShownQueue(request.PopupData.PopupName);

            // With DontShow, a popup whose name is already on the stack is skipped; other
            // behaviours fall through and push a second instance.
            if (isPopupPresent && request.PopupData.PopupExistsBehaviour == PopupExistsBehaviour.DontShow)
            {
                return;
            }

            // The background goes out as a signal that this mediator also listens to, through
            // OnBackgroundRequestReceived.
            ShowBackgroundSignal.Dispatch(request.PopupData.RequestedBackground, request.PopupData.DontWaitForPreviousBackgroundHide, request.PopupData.IsFxPopup);
            // Removing before adding keeps a single Android close subscription however many popups
            // are stacked.
            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnClosePopup;
            AndroidInputManager.OnClosePopup += AndroidInputManagerOnClosePopup;

            var item = this.CreateShownItem(request);
            this._layeredPopupsStack.Push(item);
        }

        private void OnLoaderRequested(bool show)
        {
            if (show)
            {
                this.View.ShowLoader();
            }
            else
            {
                this.View.HideLoader();
            }
        }

        private void OnBackgroundRequestReceived(StrangeUguiDarkBackgrounds.BackgroundType backgroundName, bool dontWaitForPreviousBackgroundHide, bool isFxBackground)
        {
            this.View.DisplayBackground(backgroundName, dontWaitForPreviousBackgroundHide, isFxBackground, false);
        }

        private void OnHideBackgroundSignalReceived()
        {
            this.View.HideBackground();
        }

        private void OnShowTextMessageRequested(string message, bool disableInput, float delay)
        {
            // For example, a delay of 0 becomes 3 seconds.
            if (delay <= 0)
            {
                delay = DEFAULT_SHOW_MESSAGE_DELAY;
            }

            // While a message is visible, new ones are dropped rather than queued, until the
            // scheduled hide runs.
            if (this.View.IsTextMessageVisible)
            {
                return;
            }
            
            this.View.ShowTextMessage(message);
            this.CoroutineService.WaitFor(() =>
            {
                this.View.HideTextMessage();
            }, delay);
        }

        private bool AndroidInputManagerOnClosePopup()
        {
            // Peek would throw on an empty stack, but this handler is attached only while at least
            // one popup is stacked.
            ShownPopupQueueItem item = _layeredPopupsStack.Peek();
            this.ClosePopupRequest.Dispatch(item.PopupName);
            PopupManager.IsPopupOpened = false;

            return true;
        }
        

        private void OnBackgroundClicked(StrangeUguiDarkBackgrounds.BackgroundType backgroundType)
        {
            this.BackgroundClickedSignal.Dispatch(backgroundType);
        }

        private ShownPopupQueueItem CreateShownItem(ShowPopupRequest request)
        {
            PopupNamesType name = request.PopupName;
            PopupNameTypeToPrefab prefabData = View.GetPopupIntantiateData(name);
            // SetParent with worldPositionStays set to false makes the instance take its local
            // layout from the popup layer rather than keep its world placement.
            GameObject instantiatedPopup = (GameObject)UnityEngine.Object.Instantiate(prefabData.PrefabObject);
            instantiatedPopup.transform.SetParent(prefabData.PopupLayer, false);
            var item = new ShownPopupQueueItem(name, request, instantiatedPopup);
            return item;
        }

        private bool IsPopupPresentInShownQueue(PopupNamesType popupName)
        {
            bool isPresent = false;
            
            // Enumerating a Stack runs from top to bottom, and the scan stops at the first
            // matching name.
            foreach (ShownPopupQueueItem item in this._layeredPopupsStack)
            {
                if (item.PopupName == popupName)
                {
                    isPresent = true;
                    break;
                }
            }

            return isPresent;
        }

        private class ShownPopupQueueItem
        {
            public ShownPopupQueueItem(PopupNamesType name, ShowPopupRequest sourceRequest, GameObject popupGameObject)
            {
                this.PopupName = name;
                this.SourceRequest = sourceRequest;
                this.PopupGameObject = popupGameObject;
            }

            public PopupNamesType PopupName { get; private set; }

            public ShowPopupRequest SourceRequest { get; private set; }

            public GameObject PopupGameObject { get; private set; }
        }
    }
}
