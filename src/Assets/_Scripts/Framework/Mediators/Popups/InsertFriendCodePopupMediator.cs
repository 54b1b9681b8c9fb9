/*
 * Handles the friend-code popup. The player enters a code, the friends manager looks it up, and
 * the view receives the found player, whether that player can be invited, and an error text.
 * Sending a request passes the player to the friends manager and queues a friend-request action
 * popup, leaving the code popup open. View events are wired on enable and removed on disable. The
 * close button and a popup-manager request both close the popup through CloseView.
 */
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.DataTypes;
using PirateKings.Managers.Friends;
using PirateKings.Framework.Mediators;
using PirateKings.Framework;
using System;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    /// <summary>
    /// The controll logic for the InsertFriendShareCodePopup.
    /// </summary>
    public class InsertFriendCodePopupMediator : BasePopupMediator<EmptyPopupData>
    {
        #region Fields

        /// <summary>
        /// Error texts for a search result; the completion handler picks one in a fixed order.
        /// </summary>
        private const string CANT_ADD_YOURSELF = "You can’t add yourself.";
        private const string ALREADY_FRIEND = "You are already friends.";
        private const string INVALID_CODE = "No such code, try again.";

        #endregion // Fields

        #region Properties

        [Inject]
        public InsertFriendCodePopupView View
        {
            get;
            set;
        }

        [Inject]
        public IFriendsManager FriendsManager
        {
            get;
            set;
        }

        [Inject]
        public AndroidInputManager AndroidInputManager
        {
            get;
            set;
        }

        [Inject]
        public IActionPopupManager ActionPopupManager
        {
            get;
            set;
        }

        #endregion // Properties

        #region BasePopupMediator

        /// <summary>
        /// Wiring here re-subscribes on every enable; the remove-then-add in RegisterToViewEvents
        /// keeps each handler attached only once.
        /// </summary>
        public override void OnEnabled()
        {
            base.OnEnabled();
            RegisterToViewEvents();
        }

        private bool OnAndroidBackButtonClicked()
        {
            ClosePopupRequested();
            return true;
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            UnRegisterFromViewEvents();
            AndroidInputManager.OnClosePopup -= OnAndroidBackButtonClicked;
        }
        #endregion // BasePopupMediator

        #region View Events

        private void RegisterToViewEvents()
        {
            View.CloseClicked -= OnViewCloseClicked;
            View.CloseClicked += OnViewCloseClicked;

            View.SearchButtonClicked -= OnSearchClicked;
            View.SearchButtonClicked += OnSearchClicked;

            View.SendRequestButtonClicked -= OnSendRequestClicked;
            View.SendRequestButtonClicked += OnSendRequestClicked;
        }

        private void UnRegisterFromViewEvents()
        {
            View.CloseClicked -= OnViewCloseClicked;
            View.SearchButtonClicked -= OnSearchClicked;
            View.SendRequestButtonClicked -= OnSendRequestClicked;
        }
        #endregion // View Events

        #region Overrides

        protected override void ClosePopupRequested()
        {
            // The base method is empty, so this closes the popup just like the close button.
            base.ClosePopupRequested();
            CloseView(View);
        }

        #endregion // Overrides

        #region Events

        /// <summary>
        /// When close button is clicked in popup.
        /// </summary>
        private void OnViewCloseClicked()
        {
            CloseView(View);
        }

        /// <summary>
        /// When Search button is clicked.
        /// </summary>
        private void OnSearchClicked(string code)
        {
            // The own-code check is made before the lookup, by comparing the typed code with the
            // player's own share code.
            bool isPlayerCode = code == FriendsManager.ShareCode; //check if code belongs to player

            FriendsManager.GetPlayerByCode(code, (playerFound) =>
            {
                OnSearchFriendByCodeComplete(playerFound, isPlayerCode);
            });
        }

        /// <summary>
        /// Triggers when search returns a response.
        /// </summary>
        private void OnSearchFriendByCodeComplete(SimplePlayer playerFound, bool isPlayerCode)
        {
            string errorMsg = string.Empty;

            // Errors are checked in order: own code first, then an existing friend, then not
            // found. For example, a code that finds nobody gives alreayFriend false and
            // validPlayer false, so the error is INVALID_CODE. A found friend gives
            // ALREADY_FRIEND, and an empty message means no error.
            bool alreayFriend = (playerFound != null) && FriendsManager.Friends.Contains(playerFound);
            bool validPlayer = (playerFound != null) && !alreayFriend;
            if (isPlayerCode)
            {
                errorMsg = CANT_ADD_YOURSELF;
            }
            else if (alreayFriend)
            {
                errorMsg = ALREADY_FRIEND;
            }
            else if (!validPlayer)
            {
                errorMsg = INVALID_CODE;
            }

            View.OnSearchCompleted(playerFound, validPlayer, errorMsg);
        }

        /// <summary>
        /// When selected to send friend request.
        /// </summary>
        /// <param name="invitedPlayer">The player invited.</param>
        private void OnSendRequestClicked(SimplePlayer invitedPlayer)
        {
            // The request is sent before the confirmation is queued through the action popup
            // manager with the friend-request type.
            FriendsManager.SendFriendRequest(invitedPlayer);

            BaseActionPopupData queueData = new BaseActionPopupData
                                                                (ActionQueueType.FriendRequest, null, null, 0, 0, 4f);

            ActionPopupManager.Show(queueData);
        }

        #endregion // Events
    }
}
