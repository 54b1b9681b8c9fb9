/*
 * Controls the top wood bar through a four-state cycle of Closed, Opening, Open and Closing,
 * driving a TopWoodBarView with coroutines and reporting each state change. Show works only from
 * Closed and Close only from Open, so overlapping calls are ignored. All input is locked during
 * the animations; once the bar is open, input is limited to UGUI until closing releases both
 * locks. Subscriptions are made in SubscribeToAppEvents after injection and removed in Dispose,
 * and view clicks and the Android back button are raised again as this class's own events.
 */
using System;
using System.Collections;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Views.TopWoodBar;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.Services;
using PirateKings.Input;
using PirateKings.Managers.Friends;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    public class TopWoodBar : ITopWoodBar, IDisposable
    {
        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public TopWoodBarView View { get; set; }

        [Inject]
        public AndroidInputManager AndroidInputManager { get; set; }

        [Inject]
        public OtherPlayerIslandManager OtherPlayerIslandManager { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        private TopWoodBarViewState _viewState = TopWoodBarViewState.Closed;

        private InputLockObject _allInputLockObject;
        /// <summary>
        /// Held from the end of opening until CloseInternal releases it; _allInputLockObject is
        /// reused for both the opening and the closing lock, which never overlap because of the
        /// state checks.
        /// </summary>
        private InputLockObject _uguInputLockObject;

        public event Action<int> WoodbarButtonClicked;
        public event Action RibbonButtonClicked;
        public event Action<TopWoodBarViewState> ViewStateChanged;

        public TopWoodBarContentType LastContentType { get; private set; }

        public bool IsOpen
        {
            get { return _viewState == TopWoodBarViewState.Open; }
        }

        public ShopTimer ShopTimer
        {
            get { return View.ShopTimer; }
        }

        public TopWoodBarViewState ViewState
        {
            get { return _viewState; }
            private set
            {
                // Raises ViewStateChanged only on a real change, so setting the same state twice
                // notifies once.
                if (_viewState == value)
                {
                    return;
                }

                _viewState = value;
                ViewStateChanged.SafeInvoke(value);
            }
        }

        public bool ShoudShowNoFriends
        {
            // True when the friends list is empty.
            get { return FriendsManager.Friends.Count == 0; }
        }

        public void Show(TopWoodBarContentType contentType, string showTrigger = "", object data = null)
        {
            if (ViewState != TopWoodBarViewState.Closed)
            {
                return;
            }

            // The state is set before the coroutine starts, so a second Show in the same frame is
            // already rejected.
            ViewState = TopWoodBarViewState.Opening;
            CoroutineService.StartCoroutine(ShowInternal(contentType, showTrigger, data));
        }

        private IEnumerator ShowInternal(TopWoodBarContentType contentType, string showTrigger = "", object data = null)
        {
            _allInputLockObject = InputManager.LockInput(new InputLockRequest(InputMode.None, "Top Wood Bar", "Showing Top Wood Bar"));
            LastContentType = contentType;
            // The side, top-right and navigation menus are hidden before the bar animates, and
            // CloseInternal shows them again.
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideSideMenu(true);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideTopRightMenu(true);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideNavigationButtons();
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TopMenuShow);
            yield return CoroutineService.StartCoroutine(View.ShowTopBar(contentType, showTrigger, data));
            // The full lock lasts only for the show animation; it is swapped for a UGUI-only lock
            // once the state becomes Open.
            InputManager.UnlockInput(_allInputLockObject);
            ViewState = TopWoodBarViewState.Open;
            _uguInputLockObject = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Top Wood Bar", "Top wood bar shown"));
        }

        public IEnumerator Close(string closeTrigger = "")
        {
            // Calling Close while the bar is opening or closing ends at once without waiting, so
            // callers that yield on it resume immediately.
            if (ViewState != TopWoodBarViewState.Open)
            {
                yield break;
            }

            yield return CoroutineService.StartCoroutine(CloseInternal());
        }

        private IEnumerator CloseInternal()
        {
            ViewState = TopWoodBarViewState.Closing;
            _allInputLockObject = InputManager.LockInput(new InputLockRequest(InputMode.None, "Top Wood Bar", "Hiding Top Wood Bar"));
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TopMenuHide);
            yield return CoroutineService.StartCoroutine(View.HideTopBar());
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowPromotionalIcon();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons(false);
            InputManager.UnlockInput(_allInputLockObject);
            // Both locks are released here: the UGUI-only one from ShowInternal and the full one
            // taken for closing.
            InputManager.UnlockInput(_uguInputLockObject);
            ViewState = TopWoodBarViewState.Closed;
        }

        public void SetRibbonState(TopWoodBarRibbonState state)
        {
            View.SetRibbonState(state);
        }

        public void SetAllToggleButtonsOff()
        {
            View.SetAllTogglesOff();
        }

        public void SetToggleButton(int buttonIndex, bool isOn)
        {
            View.SetToggleButton(buttonIndex, isOn);
        }

        public void Dispose()
        {
            UnSubscribeFromAppEvents();
        }

        /// <summary>
        /// Runs after injection, once the view and managers are set; Dispose undoes each of these
        /// subscriptions.
        /// </summary>
        [PostConstruct]
        public void SubscribeToAppEvents()
        {
            View.RibbonClicked += OnRibbonButtonClicked;
            View.WoodBarButtonClicked += OnWoodBarWoodBarButtonClicked;
            SubscribeToBackbutton();
            SubscribeToOtherPlayerIslandManager();
        }

        private void SubscribeToOtherPlayerIslandManager()
        {
            OtherPlayerIslandManager.LoadingIslandStarted += OnOtherPlayerIslandLoading;
            OtherPlayerIslandManager.LoadingIslandFinished += OnOtherPlayerIslandLoaded;
        }

        private void SubscribeToBackbutton()
        {
            // Removing the handler before adding it keeps a single registration even if this
            // method runs more than once.
            AndroidInputManager.OnCloseMenu -= OnAndroidBackButton;
            AndroidInputManager.OnCloseMenu += OnAndroidBackButton;
        }

        private void UnSubscribeFromAppEvents()
        {
            View.RibbonClicked -= OnRibbonButtonClicked;
            View.WoodBarButtonClicked -= OnWoodBarWoodBarButtonClicked;
            UnsubscribeToBackbutton();
            UnsubscribeToOtherPlayerIslandManager();
        }

        private void OnWoodBarWoodBarButtonClicked(int buttonId)
        {
            // Plays the click sound before passing the button id on to subscribers.
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick);
            WoodbarButtonClicked.SafeInvoke(buttonId);
        }

        private void UnsubscribeToBackbutton()
        {
            AndroidInputManager.OnCloseMenu -= OnAndroidBackButton;
        }

        private bool OnAndroidBackButton()
        {
            // While the bar is open, the back button acts like the ribbon button and returns true
            // to mark it handled; otherwise it returns false so other handlers can act.
            if (_viewState == TopWoodBarViewState.Open)
            {
                RibbonButtonClicked.SafeInvoke();
                return true;
            }

            return false;
        }

        private void UnsubscribeToOtherPlayerIslandManager()
        {
            OtherPlayerIslandManager.LoadingIslandStarted -= OnOtherPlayerIslandLoading;
            OtherPlayerIslandManager.LoadingIslandFinished -= OnOtherPlayerIslandLoaded;
        }

        private void OnOtherPlayerIslandLoaded()
        {
            View.HideLoadingIcon();
        }

        /// <summary>
        /// The view's loading icon is shown while another player's island loads and hidden when
        /// loading finishes.
        /// </summary>
        private void OnOtherPlayerIslandLoading()
        {
            View.ShowLoadingIcon();
        }

        private void OnRibbonButtonClicked()
        {
            RibbonButtonClicked.SafeInvoke();
        }
    }
}
