/*
 * Drives the friend-request indicator. It mirrors the friends manager's new-request flag onto the
 * view's notification badge, and when the indicator is clicked it dispatches the
 * open-friends-connect signal tagged "Icon". Subscriptions are made in OnEnabled and released in
 * OnDisabled, so the mediator reacts only while enabled.
 */
using UniRx;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators.FriendsConnector
{
    public class FriendsConnectorIndicatorMediator : Mediator
    {
        /// <summary>
        /// Subscription to the new-friend-requests stream. It is created in SubscribeToEvents and
        /// disposed in UnsubscribeToEvents, so OnEnabled must run before OnDisabled.
        /// </summary>
        private System.IDisposable _hasNewSubscription;

        [Inject]
        public Views.FriendsConnector.FriendsConnectorIndicatorView View { get; set; }

        [Inject]
        public Assets.Scripts.Framework.Signals.FriendsConnect.OpenFriendsConnectSignal OpenFriendsConnectSignal { get; set; }

        [Inject]
        public Managers.Friends.IFriendsManager FriendsManager { get; set; }

        public FriendsConnectorIndicatorMediator()
        {
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            SubscribeToEvents();
            SetInitialNotificationState();
        }

        private void SubscribeToEvents()
        {
            View.Clicked -= OnIndicatorClicked;
            View.Clicked += OnIndicatorClicked;
            _hasNewSubscription = FriendsManager.HasNewFriendRequests.Subscribe(OnFriendRequestStatusChanged);
        }

        private void SetInitialNotificationState()
        {
            // Applies the current flag directly so the badge is correct immediately after
            // enabling.
            bool hasFriendRequests = FriendsManager.HasNewFriendRequests.Value;
            OnFriendRequestStatusChanged(hasFriendRequests);
        }

        private void OnFriendRequestStatusChanged(bool hasFriendRequest)
        {
            View.SetFriendRequestNotification(hasFriendRequest);
        }

        private void OnIndicatorClicked()
        {
            OpenFriendsConnectSignal.Dispatch("Icon");
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            UnsubscribeToEvents();
        }

        private void UnsubscribeToEvents()
        {
            View.Clicked -= OnIndicatorClicked;
            _hasNewSubscription.Dispose();
        }
    }
}
