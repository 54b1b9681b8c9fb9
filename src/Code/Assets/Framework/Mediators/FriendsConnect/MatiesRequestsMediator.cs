/*
 * Drives the maties friend-requests screen. Each time the screen is enabled it subscribes to the
 * ribbon, aye/nay and invite-more events, shows a loading state, and asks the friends manager for
 * the pending requests. The view is then filled with one view-data item per request, and the
 * counts of new and total requests are logged. Aye and nay pass the chosen request to the friends
 * manager and refresh the count text. Both close paths log the friends count and close the view
 * and the top wood bar. Disabling the screen removes every handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Game.Events;
using PirateKings.Managers.Friends;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Mediators.FriendsConnect
{
    public class MatiesRequestsMediator : Mediator
    {
        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public IFriendsConnectorEventBus FriendsConnectorEventBus { get; set; }

        [Inject]
        public MatiesRequestsView View { get; set; }

        /// <summary>
        /// Rebuilt on each fetch so it matches the latest response, and this same list instance is
        /// handed to the view.
        /// </summary>
        private List<MatiesRequestViewData> _requestsViewData;

        public override void OnEnabled()
        {
            base.OnEnabled();
            SubscribeToEvents();

            View.SetLoadingState();

            // The view stays in its loading state until this callback delivers the requests and
            // InitializeMatiesRequestsView fills the list.
            FriendsManager.GetFriendRequests(InitializeMatiesRequestsView);
        }

        private void InitializeMatiesRequestsView(ICollection<FriendRequest> friendRequests)
        {
            _requestsViewData = new List<MatiesRequestViewData>();

            foreach (var request in friendRequests)
            {
                _requestsViewData.Add(new MatiesRequestViewData(request));
            }

            // For example, 5 requests of which 2 have IsNew set are logged as 2 new out of 5.
            var newCount = friendRequests.Count(request => request.IsNew);
            AnalyticsManager.LogMatiesRequestsCount(newCount, friendRequests.Count);

            View.InitializeRequestsList(_requestsViewData);
        }

        private void SubscribeToEvents()
        {
            // Removing before adding is a no-op when the handler is absent, so exactly one handler
            // stays attached even if OnEnabled runs twice without OnDisabled in between.
            TopWoodBar.RibbonButtonClicked -= OnWoodBarRibbonClicked;
            TopWoodBar.RibbonButtonClicked += OnWoodBarRibbonClicked;

            FriendsConnectorEventBus.RequestNayButtonClicked -= OnRequestNayButtonClicked;
            FriendsConnectorEventBus.RequestNayButtonClicked += OnRequestNayButtonClicked;

            FriendsConnectorEventBus.RequestAyeButtonClicked -= OnRequestAyeButtonClicked;
            FriendsConnectorEventBus.RequestAyeButtonClicked += OnRequestAyeButtonClicked;

            View.InviteMoreButtonClicked -= OnInviteMoreButtonClicked;
            View.InviteMoreButtonClicked += OnInviteMoreButtonClicked;
        }

        private void OnInviteMoreButtonClicked()
        {
            CoroutineService.StartCoroutine(ClosePopupAndOpenInviteFriends());
        }

        private IEnumerator ClosePopupAndOpenInviteFriends()
        {
            AnalyticsManager.LogMyMatiesClosed(FriendsManager.FriendsCount);
            View.Close();
            // The wood bar closes in its own coroutine alongside this one, so the 0.6 second wait
            // below overlaps with that close before the invite popup opens.
            CoroutineService.StartCoroutine(TopWoodBar.Close(string.Empty));
            yield return new WaitForSeconds(0.6f);

            PopupManager.ShowPopup(PopupNamesType.InviteMaties);
            AnalyticsManager.LogMatiesInviteScreenOpen(Managers.Analytics.InviteMatiesSource.MyMaties);
        }


        private void OnRequestNayButtonClicked(MatiesRequestViewData data)
        {
            // Decline identifies the friend by its SecretKey, while approve takes the whole Friend
            // object; in both cases the count text refreshes at once, not when the callback runs.
            FriendsManager.DeclineFriendRequest(data.FriendRequest.Friend.SecretKey, OnFriendRequestCallback);
            View.RefreshTotalRequestsCountText();
        }

        private void OnRequestAyeButtonClicked(MatiesRequestViewData data)
        {
            FriendsManager.ApproveFriendRequest(data.FriendRequest.Friend, OnFriendRequestCallback);
            View.RefreshTotalRequestsCountText();
        }

        /// <summary>
        /// Same closing steps as ClosePopupAndOpenInviteFriends, but no other popup opens
        /// afterwards.
        /// </summary>
        private void OnWoodBarRibbonClicked()
        {
            AnalyticsManager.LogMyMatiesClosed(FriendsManager.FriendsCount);
            View.Close();
            CoroutineService.StartCoroutine(TopWoodBar.Close(string.Empty));
        }

        private void OnFriendRequestCallback(bool isValidResponse)
        {
        }

        /// <summary>
        /// Removes the handlers that SubscribeToEvents added, so a disabled screen no longer reacts
        /// to the shared wood bar or event bus.
        /// </summary>
        public override void OnDisabled()
        {
            base.OnDisabled();
            UnsubscribeFromEvents();
        }

        private void UnsubscribeFromEvents()
        {
            TopWoodBar.RibbonButtonClicked -= OnWoodBarRibbonClicked;

            FriendsConnectorEventBus.RequestNayButtonClicked -= OnRequestNayButtonClicked;
            FriendsConnectorEventBus.RequestAyeButtonClicked -= OnRequestAyeButtonClicked;

            View.InviteMoreButtonClicked -= OnInviteMoreButtonClicked;
        }
    }
}
