/*
 * Runs a two-tab friends screen whose tabs are the top wood bar's toggle buttons. On enable it
 * listens for wood bar clicks and opens on Requests when there are new friend requests, otherwise
 * on MyMaties. It selects the matching toggle and logs the opening. Clicking the other tab starts
 * a coroutine that locks input, hides the view, swaps its content, shows it again and unlocks.
 * _woodBarContentType holds the current tab and is written both at open and on each accepted
 * click.
 */
using System.Collections;
using PirateKings.Assets.Framework.Views.Abstract;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Input;
using PirateKings.Managers.Friends;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators.FriendsConnect
{
    public class FriendsConnectMediator : Mediator
    {
        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        [Inject]
        public FriendsConnectView View { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public AudioManager AudioManager { get; set; }

        /// <summary>
        /// Compared with each clicked tab, so clicking the tab already shown does not restart the
        /// transition.
        /// </summary>
        private WoodBarDoableViewType _woodBarContentType;
        private InputLockObject _inputLock;

        public override void OnEnabled()
        {
            SubscribeToTopWoodBarEvents();
            ShowView();
        }

        private void SubscribeToTopWoodBarEvents()
        {
            // Removing before adding leaves a single handler even if OnEnabled runs twice, so one
            // click never starts two switches.
            TopWoodBar.WoodbarButtonClicked -= TopWoodBarButtonClicked;
            TopWoodBar.WoodbarButtonClicked += TopWoodBarButtonClicked;
        }

        private void TopWoodBarButtonClicked(int buttonId)
        {
            // The wood bar reports a raw int that is cast straight to the tab enum, so button ids
            // must match WoodBarDoableViewType values.
            var button = (WoodBarDoableViewType)buttonId;

            if (_woodBarContentType != button)
            {
                _woodBarContentType = button;
                StartCoroutine(SwitchContent(button));
            }
        }

        private void ShowView()
        {
            var hasNewFriendRequests = FriendsManager.HasNewFriendRequests.Value;
           
            // Pending requests take priority and open the right (Requests) tab; otherwise the left
            // (MyMaties) tab opens.
            _woodBarContentType = hasNewFriendRequests ? WoodBarDoableViewType.Right : WoodBarDoableViewType.Left;
            View.SetContent(_woodBarContentType);
            StartCoroutine(View.ShowContent());

            var buttonName = string.Empty;

            // Toggle index 0 is the left tab and 1 the right; buttonName is only the label sent to
            // analytics.
            switch (_woodBarContentType)
            {
                case WoodBarDoableViewType.Left:
                    TopWoodBar.SetToggleButton(0, true);
                    buttonName = "MyMaties";
                    break;
                case WoodBarDoableViewType.Right:
                    TopWoodBar.SetToggleButton(1, true);
                    buttonName = "Requests";
                    break;
            }

            AnalyticsManager.LogMyMatiesScreenOpen(View.OpeningSource, buttonName, FriendsManager.FriendsCount);
        }

        private IEnumerator SwitchContent(WoodBarDoableViewType contentType)
        {
            // InputMode.None blocks taps from hide start to show end, so nothing lands on
            // half-switched content.
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None,
                                                                     "Friends Connect",
                                                                     "Friends Connect switch content"));
            AudioManager.PlayFX(AudioManager.SoundFXType.TopMenuChange);
            // Hide and wait
            yield return View.HideContent(false);

            // Content changes only after the hide has finished, because a yielded IEnumerator is
            // waited on; the swap therefore never shows on screen.
            View.SetContent(contentType);
     
            // Show and wait
            yield return View.ShowContent();

            InputManager.UnlockInput(_inputLock);

        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            // Detaching here stops a disabled screen from reacting to wood bar clicks.
            UnSubscribeFromTopWoodBarEvents();
        }

        private void UnSubscribeFromTopWoodBarEvents()
        {
            TopWoodBar.WoodbarButtonClicked -= TopWoodBarButtonClicked;
        }
    }
}
