/*
 * Shows the player's friends list and handles removing friends and leaving for the invite screen.
 * On enable it wraps each friend from FriendsManager in a MyMatiesViewData and shows either the
 * empty state or the list. It then subscribes to the ribbon, the add button and two event bus
 * messages. Removal takes two steps: a delete click only opens a confirmation popup, and the list
 * and FriendsManager change only when the confirmed message arrives. After each removal the view
 * is rebuilt from _friends.
 */
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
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
    public class MyMatiesMediator : Mediator
    {
        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public MyMatiesView View { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public IFriendsConnectorEventBus FriendsConnectorEventBus { get; set; }

        /// <summary>
        /// Rebuilt from FriendsManager.Friends on every enable, so it matches the manager at that
        /// moment.
        /// </summary>
        private List<MyMatiesViewData> _friends;

        public override void OnEnabled()
        {
            base.OnEnabled();
            SetupFriends();
            InitializeView();
            SubscribeToEvents();
        }

        private void SetupFriends()
        {
            var friends = FriendsManager.Friends;
            // A new list each time; adding into the old one would duplicate every friend after a
            // disable and re-enable.
            _friends = new List<MyMatiesViewData>();

            foreach (var friend in friends)
            {
                _friends.Add(new MyMatiesViewData(friend));
            }

        }
        
        private void InitializeView()
        {
            // Worked example: with one friend, removing it empties _friends, and this call then
            // switches the view to the no-friends state.
            if (_friends.IsNullOrEmpty())
            {
                View.SetNoFriendsState();
            }
            else
            {
                View.SetWithFriendsView();
                View.InitializeFriendsList(_friends);
            }
        }

        private void SubscribeToEvents()
        {
            // Each handler is removed before it is added, so repeated enables never attach it
            // twice.
            TopWoodBar.RibbonButtonClicked -= OnWoodBarRibbonClicked;
            TopWoodBar.RibbonButtonClicked += OnWoodBarRibbonClicked;

            View.OnAddNewButton -= MyMatiesViewOnOnAddNewButton;
            View.OnAddNewButton += MyMatiesViewOnOnAddNewButton;

            FriendsConnectorEventBus.MyMatiesListItemDeleteClicked -= FriendsConnectorMyMatiesListItemDeleteClicked;
            FriendsConnectorEventBus.MyMatiesListItemDeleteClicked += FriendsConnectorMyMatiesListItemDeleteClicked;

            FriendsConnectorEventBus.RemovePlayerConfirmedClicked -= FriendsConnectorRemovePlayerConfirmedClicked;
            FriendsConnectorEventBus.RemovePlayerConfirmedClicked += FriendsConnectorRemovePlayerConfirmedClicked;
        }

        private void FriendsConnectorRemovePlayerConfirmedClicked(MyMatiesViewData myMatiesViewData)
        {
            // The local copy is updated along with FriendsManager (keyed by the friend's
            // SecretKey) so that InitializeView below redraws without the removed entry.
            _friends.Remove(myMatiesViewData);
            FriendsManager.RemoveFriend(myMatiesViewData.SimplePlayer.SecretKey);
            View.ClearSearchInputField();
            InitializeView();
        }

        private void OnWoodBarRibbonClicked()
        {
            View.Close();
            // Close returns an IEnumerator, so CoroutineService runs it over frames.
            CoroutineService.StartCoroutine(TopWoodBar.Close(string.Empty));
        }

        private void MyMatiesViewOnOnAddNewButton()
        {
            CoroutineService.StartCoroutine(ClosePopupAndOpenInviteFriends());
        }

        private IEnumerator ClosePopupAndOpenInviteFriends()
        {
            AnalyticsManager.LogMyMatiesClosed(FriendsManager.FriendsCount);
            View.Close();
            CoroutineService.StartCoroutine(TopWoodBar.Close(string.Empty));
            // The wood bar close is started but not yielded, so only this fixed 0.6-second wait,
            // in scaled game time, delays the invite popup while both closes play.
            yield return new WaitForSeconds(0.6f);

            PopupManager.ShowPopup(PopupNamesType.InviteMaties);
            AnalyticsManager.LogMatiesInviteScreenOpen(Managers.Analytics.InviteMatiesSource.MyMaties);
        }

        private void FriendsConnectorMyMatiesListItemDeleteClicked(MyMatiesViewData myMatiesViewData)
        {
            // Nothing is removed here; the popup receives the entry, and removal happens only when
            // RemovePlayerConfirmedClicked hands it back.
            PopupManager.ShowPopup(PopupNamesType.RemoveFriend, new RemoveFriendPopupData(myMatiesViewData));
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            // Mirrors SubscribeToEvents and detaches all four handlers, so no removal or popup can
            // start while the screen is disabled.
            UnsubscribeFromEvents();
        }

        private void UnsubscribeFromEvents()
        {
            TopWoodBar.RibbonButtonClicked -= OnWoodBarRibbonClicked;
            View.OnAddNewButton -= MyMatiesViewOnOnAddNewButton;

            FriendsConnectorEventBus.MyMatiesListItemDeleteClicked -= FriendsConnectorMyMatiesListItemDeleteClicked;
            FriendsConnectorEventBus.RemovePlayerConfirmedClicked -= FriendsConnectorRemovePlayerConfirmedClicked;
        }
    }
}
