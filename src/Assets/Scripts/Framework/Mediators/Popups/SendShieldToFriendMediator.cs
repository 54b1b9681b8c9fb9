/*
 * Runs a popup in which the player picks one friend to receive a shield. On registration it wires
 * the view's buttons and the gameplay bus's add-matie event, then shows either the add-maties
 * screen (no friends) or a selectable friend list, and locks input to UI only. Each friend wrapper
 * reports its selection back here; the mediator keeps a single current selection and enables
 * sending only once one exists. Sending dispatches the signal with that friend's key, shows the
 * sent view and schedules an automatic close. Every close path ends in ClosePopup, which reports
 * whether a shield was sent and logs analytics.
 */
using System.Collections.Generic;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Services;
using PirateKings.GUI.SendShield;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.Popups;
using UnityEngine;
using MideRel;
using PirateKings.Input;
using PirateKings.Managers.Friends;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    public class SendShieldToFriendMediator : BasePopupMediator<EmptyPopupData>
    {
        [Inject] public AudioManager SoundManager { get; set; }
        [Inject] public ICoroutineService CoroutineService { get; set; }
        [Inject] public SendFourthShieldSignal SendShieldSignal { get; set; }
        [Inject] public SendShieldToFriendView View { get; set; }
        [Inject] public IFriendsManager FriendsManager { get; set; }

        /// <summary>
        /// Screen-state labels sent to analytics on close; SetInitialState assigns only NO_FRIENDS,
        /// so _screenState stays null when the friend list is shown.
        /// </summary>
        private const string NO_FB_CONNECT = "NotFBConnect";
        private const string NO_FRIEND_PERMISSION = "NoPermissions";
        private const string NO_FRIENDS = "NoFriends";

        /// <summary>
        /// Written by OnFriendSelected, then read by OnSendButtonClicked for the key to send and by
        /// ClosePopup for analytics.
        /// </summary>
        private ShieldGiftFriend _currentlySelectedFriend;
        private InputLockObject _inputLock;

        /// <summary>
        /// Handle from the delayed close started after sending, kept so a manual close can stop it
        /// first.
        /// </summary>
        private Coroutine _waitingForCloseCoroutine;

        /// <summary>
        /// Set only by OnSendButtonClicked; decides whether ClosePopup reports a friend key and
        /// filter.
        /// </summary>
        private bool _shieldSent;
        private bool _friendsListDisplayed;

        private string _screenState;

        public override void OnRegister()
        {
            base.OnRegister();

            SubscribeToViewEvents();
            SubscribeToAddMatiesClicked();
            SetInitialState();
            LockInput();
        }

        public override void OnRemove()
        {
            base.OnRemove();

            UnsubscribeFromViewEvents();
            UnsubscribeToAddMatiesClicked();
            UnlockInput();
        }

        private void LockInput()
        {
            // UGuiOnly lets only UI input through while the popup is open; the lock handle is kept
            // for UnlockInput.
            var lockRequest = new InputLockRequest(InputMode.UGuiOnly, "Send 4th Sield lock", "Lock input during popup", false);
            _inputLock = JellyServiceLocator.InputManager.LockInput(lockRequest);
        }

        private void UnlockInput()
        {
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        }

        private void SubscribeToAddMatiesClicked()
        {
            // Removing before adding keeps the handler from being attached twice if subscription
            // runs again.
            JellyServiceLocator.GameplayEventBus.AddMatieClicked -= ClosePopupRequested;
            JellyServiceLocator.GameplayEventBus.AddMatieClicked += ClosePopupRequested;
        }

        private void SubscribeToViewEvents()
        {
            View.SendButtonClicked -= OnSendButtonClicked;
            View.SendButtonClicked += OnSendButtonClicked;

            View.CloseClicked -= OnCloseButtonClicked;
            View.CloseClicked += OnCloseButtonClicked;

            View.InviteFriendsButtonClicked -= OnInviteFriendsButtonClick;
            View.InviteFriendsButtonClicked += OnInviteFriendsButtonClick;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.CloseClicked -= OnCloseButtonClicked;
            View.SendButtonClicked -= OnSendButtonClicked;
            View.InviteFriendsButtonClicked -= OnInviteFriendsButtonClick;
        }

        private void UnsubscribeToAddMatiesClicked()
        {
            JellyServiceLocator.GameplayEventBus.AddMatieClicked -= ClosePopupRequested;
        }

        private void SetInitialState()
        {
            _friendsListDisplayed = false;

            // With no friends the add-maties screen is shown instead of an empty list.
            if (FriendsManager.Friends.Count <= 0)
            {
                _screenState = NO_FRIENDS;
                View.SwitchToAddMatiesView();
            }
            else
            {
                _friendsListDisplayed = true;
                FillFriendsList();
                // Send stays disabled until OnFriendSelected records a friend.
                View.SetSendButtonInteractable(false);
            }
        }

        protected override void ClosePopupRequested()
        {
            ClosePopup();
        }

        private void OnCloseButtonClicked()
        {
            ClosePopup();
        }

        private void ClosePopup()
        {
            // Stops the pending auto-close so a manual close does not trigger a second close once
            // the delay ends.
            CoroutineService.StopCoroutine(_waitingForCloseCoroutine);
            UnlockInput();
            CloseView(View);

            string secretKey = null;
            bool hasFilter = false;

            // The key and filter flag are reported only after a send; otherwise analytics receives
            // null and false.
            if (_shieldSent)
            {
                secretKey = _currentlySelectedFriend.SecretKey;

                if (!string.IsNullOrEmpty(View.AppliedFilter))
                {
                    hasFilter = true;
                }
            }

            JellyServiceLocator.GameplayEventBus.ReportSendFourthShieldFlowFinished(_shieldSent);
            AnalyticsManager.LogShieldSendScreenClosed(secretKey, hasFilter, _screenState);
        }

        private void FillFriendsList()
        {
            var friends = CreateFacebookFriendsList();
            View.InitializeFriendsList(friends);
        }

        private List<ShieldGiftFriend> CreateFacebookFriendsList()
        {
            var friends = new List<ShieldGiftFriend>();

            foreach (var player in FriendsManager.Friends)
            {
                // Each wrapper is subscribed as it is built, so any friend's Selected event
                // reaches OnFriendSelected.
                var shieldFriend = new ShieldGiftFriend(player);
                SubscribeToEvents(shieldFriend);
                friends.Add(shieldFriend);
            }

            return friends;
        }

        private void SubscribeToEvents(ShieldGiftFriend friend)
        {
            friend.Selected -= OnFriendSelected;
            friend.Selected += OnFriendSelected;
        }

        private void OnFriendSelected(ShieldGiftFriend selected)
        {
            // Example: selecting A and then B stores B and calls Deselect on A, so the view shows
            // one selection at a time.
            var previouslySelected = _currentlySelectedFriend;
            _currentlySelectedFriend = selected;

            if (previouslySelected != null)
            {
                previouslySelected.Deselect();
            }

            View.SetSendButtonInteractable(_currentlySelectedFriend != null);
            SoundManager.PlayFX(AudioManager.SoundFXType.ShieldGainSuccess, false, 0.0f, 1.0f);
        }

        private void OnSendButtonClicked()
        {
            // The flag is set before the signal goes out, so any later close reports the shield as
            // sent.
            _shieldSent = true;
            var secretKey = _currentlySelectedFriend.SecretKey;
            SendShieldSignal.Dispatch(secretKey);

            View.SwitchToShieldSentView();
            // After View.CloseAfterSendDelay the popup closes through the same ClosePopup path as
            // a manual close.
            _waitingForCloseCoroutine = CoroutineService.WaitFor(
                () =>
                {
                    ClosePopup();
                },
                View.CloseAfterSendDelay
            );
        }

        private void OnInviteFriendsButtonClick()
        {
            // The popup closes before the invite flow opens, and the literal "nofriends" is passed
            // to InviteFriends.
            ClosePopup();
            GUIManager.Instance.InviteFriends("nofriends");
        }
    }
}
